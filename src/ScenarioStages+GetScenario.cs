/*
 * Stores the running ScenarioPlayer's GameObject as {name}, using the first argument as the name.
 * A second argument of 0 stores it in the parent stage; otherwise it becomes global.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("getscenario", true)]
	public class Stage_GetScenario : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_GetScenario().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			string assign_val_name = ArgAt(args, 0);
			bool global_var = IntArgAt(args, 1, 1) != 0;

			GameObject go = scenario_player.gameObject;
			
			if (global_var)
				ScenarioPlayer.SetObjVar(assign_val_name, go, true);
			else
				this.parent_stage.SetObjVar(assign_val_name, go, true);

			this.is_finished = true;
		}
	}
}

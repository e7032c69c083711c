/*
 * Shows or hides the gathered objects by toggling their components through EnableAllComponents.
 * all includes nested objects, and NB=0 or B=0 leaves out non-behaviour or behaviour components.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("hide")] 
	[ScenarioStages.Stage("show")]
	public class Stage_ShowHide : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_ShowHide().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			bool include_nested = ArgsContain(args, "all"); 
			bool include_nonbehaviour = FindIntArg(args, "NB", 1) != 0;
			bool include_behaviour = FindIntArg(args, "B", 1) != 0;

			bool show = cmd_name == "show";
			
			foreach (GameObject go in GatherObjects<GameObject>())
				go.EnableAllComponents(show, include_nested, include_nonbehaviour, include_behaviour);
			
			this.is_finished = true;
		}
	}
}

/*
 * Activates or deactivates the gathered objects: a first argument of 0 deactivates them, and any
 * other value, an unparsable one or none at all activates them.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("setactive")]
	public class Stage_SetActive : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SetActive().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			bool active = IntArgAt(args, 0, 1) != 0;
			
			foreach (GameObject go in GatherObjects<GameObject>())
				go.SetActive(active);
			
			this.is_finished = true;
		}
	}
}

/*
 * Sets the global ScenarioUtils.AnimSpeed from the first argument and finishes at once. That value
 * scales the S speeds used by anim, sound and voiceB, and the scenario-init and level-load hooks
 * put it back to 1. A missing argument gives 0.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("animspeed")]
	public class Stage_Animspeed : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Animspeed().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			ScenarioUtils.AnimSpeed = FloatArgAt(args, 0);
			this.is_finished = true;
		}

		public static void OnScenarioInit()
		{
			ScenarioUtils.AnimSpeed = 1f;
		}
		public static void OnLevelWasLoaded()
		{
			ScenarioUtils.AnimSpeed = 1f;
		}
	}
}

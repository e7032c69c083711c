/*
 * Sets Time.timeScale from the first argument, where a missing value gives 0 and pauses game time,
 * and resets it to 1 on scenario init and level load.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("timescale")]
	public class Stage_TimeScale : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_TimeScale().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			Time.timeScale = FloatArgAt(args, 0);
			this.is_finished = true;
		}

		public static void OnScenarioInit()
		{
			Time.timeScale = 1;
		}
		public static void OnLevelWasLoaded()
		{
			Time.timeScale = 1;
		}
	}
}

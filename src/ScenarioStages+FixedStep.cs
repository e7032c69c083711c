/*
 * Sets Unity's fixed physics timestep from the first argument, using 0.02 s when it is absent or
 * unparsable, and finishes at once.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("fixedstep")]
	public class Stage_FixedStep : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_FixedStep().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			Time.fixedDeltaTime = FloatArgAt(args, 0, 0.02f);
			this.is_finished = true;
		}
	}
}

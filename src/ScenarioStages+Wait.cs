/*
 * Waits the number of seconds given by the first argument, measured in scaled game time, so
 * timescale lengthens or shortens the wait.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("wait")]
	public class Stage_Wait : Stage
	{
		private float start_time, delay;
		
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Wait().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			delay = FloatArgAt(args, 0);
			start_time = Time.time;
		}
		public override void Update ()
		{
			// The strict greater-than means even a delay of 0 lasts until Time.time advances.
			if (Time.time > start_time + delay)
				this.is_finished = true;
		}
	}
}

/*
 * Finishes inside Init and broadcasts the Scenario_End event once, from the first Update, which
 * the nested runner calls right after Init. The event is sent only if it is registered in
 * Messenger's event table.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("end")]
	[ScenarioStages.Stage("End")]
	public class Stage_End : Stage
	{
		public static readonly string EventName = "Scenario_End";

		private bool _isBroadcast;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_End().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			_isBroadcast = false;
			this.is_finished = true;
		}

		public override void Update()
		{
			if (is_finished && !_isBroadcast)
			{
				_isBroadcast = true;
				if (Messenger.eventTable.ContainsKey(EventName))
					Messenger.Broadcast(EventName);
			}
		}
	}
}

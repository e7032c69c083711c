/*
 * Calls SendMessage on every gathered object, using the first argument as the method name and the
 * second as a string parameter; an empty method name sends nothing.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("send")]
	public class Stage_Send : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Send().Setup(stage, source);
		}
		
		public override void Init (string cmd_name, string[] args)
		{
			string method_name = ArgAt(args, 0);
			if (!string.IsNullOrEmpty(method_name))
			{
				string val_name = ArgAt(args, 1);
				foreach (GameObject go in GatherObjects<GameObject>())
					go.SendMessage(method_name, val_name);
			}

			this.is_finished = true;
		}
	}
}

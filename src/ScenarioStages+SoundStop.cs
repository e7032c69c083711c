/*
 * Aborts the sound named by the first argument through Audio.AbortSound and finishes at once.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("soundstop")]
	public class Stage_SoundStop : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SoundStop().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			Audio.AbortSound(ArgAt(args, 0));
			this.is_finished = true;
		}
	}
}

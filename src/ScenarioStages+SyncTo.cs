/*
 * Chooses what ScenarioPlayer.SyncTime follows: the gametime and realtime flags switch the clock,
 * and sound= points it at an AudioSource that is a child of the main camera. It then stores the
 * current SyncTime in [Time.time].
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("syncto")]
	public class Stage_SyncTo : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SyncTo().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			bool gametime = ArgsContain(args, "gametime");
			bool realtime = ArgsContain(args, "realtime");
			string sound_name = FindArg(args, "sound");
			bool has_sound = !string.IsNullOrEmpty(sound_name);
			
			// gametime wins when both flags are present; with neither, the clock setting is left
			// as it is.
			if (gametime)
				ScenarioPlayer.SyncTimeRealtime = false;
			else if (realtime)
				ScenarioPlayer.SyncTimeRealtime = true;
			
			if (has_sound)
			{
				Camera main_cam = Camera.main;
				if (main_cam != null)
				{
					// Ищем заданный звук
					Transform audio_src = main_cam.transform.Find(sound_name);
					// When the plain name is not found, a child named with the Audio: prefix is
					// tried.
					if (audio_src == null)
						audio_src = main_cam.transform.Find("Audio:" + sound_name);

					if (audio_src != null)
						ScenarioPlayer.SyncTimeSound = audio_src.GetComponent<AudioSource>();
				}
			}
			ScenarioPlayer.SetFloatVar("[Time.time]", ScenarioPlayer.SyncTime);

			this.is_finished = true;
		}

		public static void OnScenarioInit()
		{
		}
	}
}

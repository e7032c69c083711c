/*
 * Sets the sound, voice or music group volume from the first argument, depending on the command
 * name; mastervolume sets AudioListener.volume, Unity's global output volume. A missing value
 * gives 0.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("mastervolume")]
	[ScenarioStages.Stage("soundvolume")]
	[ScenarioStages.Stage("voicevolume")]
	[ScenarioStages.Stage("musicvolume")]
	public class Stage_Soundvolume : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Soundvolume().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			if (cmd_name == "soundvolume")
				Audio.SoundVolume = FloatArgAt(args, 0);
			else
			if (cmd_name == "voicevolume")
				Audio.VoiceVolume = FloatArgAt(args, 0);
			else
			if (cmd_name == "musicvolume") 
				Audio.MusicVolume = FloatArgAt(args, 0);
			else
				AudioListener.volume = FloatArgAt(args, 0);
			this.is_finished = true;
		}
	}
}

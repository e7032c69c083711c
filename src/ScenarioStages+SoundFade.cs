/*
 * Fades a named playing sound over a duration to a target volume, and finishes at once.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("soundfade")]
	public class Stage_SoundFade : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SoundFade().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			string sound_name = ArgAt(args, 0);
			float duration = FloatArgAt(args, 1);
			float out_volume;
			string s = ArgAt(args, 2);
			// Without a target volume, the sign of the duration decides: "soundfade name 2" fades
			// in to 1 over 2 s, and "soundfade name -2" fades out to 0 over 2 s.
			if (string.IsNullOrEmpty(s))
			{
				// Автоматически устанавливаем значения громкости 0 или 1 в зависимости
				// от значения длительности
				out_volume = duration > 0f ? 1f : 0f;
				duration = Mathf.Abs(duration);
			}
			else
				out_volume = FloatArgAt(args, 2); 

			AudioController.Sound sound = Audio.FindSound(sound_name);
			if (sound != null)
				sound.Fade(duration, out_volume); 
			this.is_finished = true;
		}
	}
}

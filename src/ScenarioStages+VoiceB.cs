/*
 * Plays voice lines like the voice command, but fetches the clip from AudioBundle by its plain
 * name; a language-prefixed name is used only when no AudioBundle exists. It fades the voice group
 * first and keeps the stage running while the sound plays, publishing [SoundSyncTime]. sync=N also
 * ends the stage after N passes.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("voiceB")]
	public class Stage_voiceB : Stage
	{
		private AudioController.Sound sound;

		float prev_time, loop_time;
		int loop_counter;
		float sync_time = -1;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_voiceB().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			string name = ArgAt(args, 0);
			string group = Audio.GroupName_Voice;

			float volume = FindFloatArg(args, "V", 1f);
			string S_arg = FindArg(args, "S");
			string T_arg = FindArg(args, "T");
			string loop_arg = FindArg(args, "From");

			sync_time = ParseFloatDefault(FindArg(args, "sync"), -1);

			bool loop = ArgsContain(args, "loop", 1);

			float speed;
			bool prec_mode = false;
			if (!string.IsNullOrEmpty(T_arg))
			{
				speed = 1f / ParseFloatDefault(T_arg, 1f);
				prec_mode = true;
			}
			else
			{
				speed = ParseFloatDefault(S_arg, 1f);
				speed *= ScenarioUtils.AnimSpeed;
			}

			float? loop_from = null;
			if (!string.IsNullOrEmpty(loop_arg))
				loop_from = ParseFloatDefault(loop_arg, 1);

			float fadeout_time = ScenarioUtils.VoiceFadeTime;
			if (fadeout_time >= 0f)
				AudioController.GetGroup(group).FadeAll(fadeout_time);

			// Без хранилища звуков клип ищется по имени с учетом языка
			if (MonoBehaviourSingleton<AudioBundle>.Instance == null)
			{
				name = AppState.instance.currentLangStr + "/" + name;
				sound = Audio.PlaySound(name, volume, speed, prec_mode, loop, loop_from, group);
				return;
			}

			AudioClip clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip(name);
			sound = Audio.PlaySound(clip, volume, speed, prec_mode, loop, loop_from, group);
		}

		public override void Update()
		{
			if (is_finished)
				return;
			// If PlaySound produced no sound, the stage ends on its first Update.
			if (!sound)
			{
				is_finished = true;
				return;
			}

			if (!sound.isPlaying)
				this.is_finished = true;

			// Если проигрывание закончено не в режиме loop, то все
			float cur_time = sound.time / sound.clip.length;
			if (!sound.loop && cur_time == 1)
				this.is_finished = true;

			if (cur_time < prev_time)
				loop_counter++;

			prev_time = cur_time;
			loop_time = loop_counter + cur_time;
			scenario_thread.root_stage.SetFloatVar("[SoundSyncTime]", loop_time * sound.clip.length);

			// Unlike sound, a missing sync (-1) never ends the stage here; it runs until the sound
			// stops or, when not looping, reaches its end.
			if (sync_time >= 0 && loop_time > sync_time)
				this.is_finished = true;
		}
	}
}

/*
 * Plays a sound or a voice through Audio.PlaySound, with volume, speed or duration, looping and a
 * start offset. voice first fades out the voice group and plays by a language-prefixed name; sound
 * uses the main object's clip if there is one, otherwise the name. With sync=N, the stage waits
 * until playback passes N clip lengths and publishes [SoundSyncTime] on the root stage. Without
 * sync, it finishes at once.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("voice")]
	[ScenarioStages.Stage("sound")]
	public class Stage_Sound : Stage
	{
		private AudioController.Sound sound;
		
		float prev_time, loop_time;
		int loop_counter;
		float sync_time = -1;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Sound().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			bool is_voice = cmd_name == "voice";
			
			AudioClip clip = this.MainObject<AudioClip>();
			string name = ArgAt(args, 0);
			string group = FindArg(args, "group");
			
			if (is_voice)
			{
				group = Audio.GroupName_Voice;

				float fadeout_time = ScenarioUtils.VoiceFadeTime;
				if (fadeout_time >= 0f)
					AudioController.GetGroup(group).FadeAll(fadeout_time);

				// В этом случае не обрабатываем клип, а обрабатываем только имя, т к AudioBundle
				// не будет возвращать новый объект-клип для каждого языка, да и глобально он имеет только одно имя
				clip = null;
				// Example: language string en and name hello give en/hello.
				name = AppState.instance.currentLangStr + "/" + name;
			}
			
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
				// T gives a duration, so speed is 1/T (T=2 plays at 0.5), and it turns on precise
				// mode; S is a rate that is then scaled by AnimSpeed.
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

			if (clip == null)
				sound = Audio.PlaySound(name, volume, speed, prec_mode, loop, loop_from, group);
			else
				sound = Audio.PlaySound(clip, volume, speed, prec_mode, loop, loop_from, group);

			// Если не задано время синхронизации, звук запускается асинхронно
				this.is_finished = sync_time < 0 || sound == null;
		}
		
		public override void Update()
		{
			if (is_finished)
				return;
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

			if(cur_time < prev_time)
				loop_counter++;
			
			prev_time = cur_time;
			loop_time = loop_counter + cur_time;
			scenario_thread.root_stage.SetFloatVar("[SoundSyncTime]", loop_time * sound.clip.length);
			
			// sync counts passes, so sync=1.5 finishes halfway through the second pass.
			if (loop_time > sync_time)
				this.is_finished = true;
		}
	}
}

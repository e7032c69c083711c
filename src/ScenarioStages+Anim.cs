/*
 * Plays a named animation through AnimBasic on every gathered object, with a loop count, a speed
 * or duration, a start offset, a wrap mode and a matching sound. Init parses the arguments, builds
 * the list of animations, optionally moves each animation's parent onto the animated child's pose,
 * and starts playback via PlayWithSpeed. Update waits until no animation is both active and
 * playing, then waits the pause P, resets the controllers again and replays until the loop count
 * runs out. The anim0 variants choose which of position, rotation and scale ResetController
 * transfers.
 */
using System;
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("anim0p")]
	[ScenarioStages.Stage("anim0r")]
	[ScenarioStages.Stage("anim")]
	[ScenarioStages.Stage("anim0")]
	[ScenarioStages.Stage("anim0s")]
	[ScenarioStages.Stage("anim0rs")]
	[ScenarioStages.Stage("anim0ps")]
	[ScenarioStages.Stage("anim0pr")]
	public class Stage_Anim : Stage
	{
		private List<AnimBasic> anims = new List<AnimBasic>();
		private bool all_anims_finished;
		private string anim_name = string.Empty;
		private int loops = 1;
		private string speed_arg = string.Empty;
		private string time_arg = string.Empty;
		private string pause_arg = string.Empty;
		private string time_start_arg = string.Empty;
		/// <summary>
		/// Absolute sync time by which all passes must end; -1 means there is no deadline, and
		/// PlayWithSpeed then uses T or S instead.
		/// </summary>
		private float endtime = -1;
		private string sound_volume_arg = string.Empty;
		private bool align_sound = true;
		private float interloop_time;
		private string sound_group = string.Empty;
		
		private bool reset_position;
		private bool reset_rotation;
		private bool reset_scale;
		
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Anim().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// Plain anim0 resets all three, while the other anim0 names enable only the letters
			// after the prefix; for example, anim0pr resets position and rotation but not scale.
			if (cmd_name == "anim0")
			{
				this.reset_position = true;
				this.reset_rotation = true;
				this.reset_scale = true;
			}
			else
			if (cmd_name.StartsWith("anim0"))
			{
				string reset_mode = cmd_name.Substring("anim0".Length);
				this.reset_position = reset_mode.Contains("p");
				this.reset_rotation = reset_mode.Contains("r");
				this.reset_scale = reset_mode.Contains("s");
			}
			
			this.anim_name = ArgAt(args, 0);
			// A negative L is clamped to 0, which Update treats as endless looping because the
			// countdown only runs while loops is above 0.
			this.loops = Mathf.Max(FindIntArg(args, "L", 1), 0);
			this.speed_arg = FindArg(args, "S");
			this.time_arg = FindArg(args, "T");
			this.pause_arg = FindArg(args, "P");
			this.time_start_arg = FindArg(args, "From");
			string T0 = FindArg(args, "T0");
			float T0_scale = FindFloatArg(args, "T0_scale", 1f);
			string T1 = FindArg(args, "T1");
			float T1_scale = FindFloatArg(args, "T1_scale", 1f);
			// Если задана длительность, то определяем стартовое и конечное время
			if (!string.IsNullOrEmpty(T1))
			{
				// Example: SyncTime 10, T0=2 and T1=3 with both scales 1 give st=2, ut=3 and
				// endtime 5. A missing T0 defaults to ct/T0_scale, which is multiplied back to ct,
				// so T1 alone counts from the current time.
				float ct = ScenarioPlayer.SyncTime;
				float st = ParseFloatDefault(T0, ct / T0_scale);
				st *= T0_scale;
				float ut = ParseFloatDefault(T1, (ct - st) / T1_scale);
				ut *= T1_scale;
				this.endtime = st + ut;
			}
			this.sound_volume_arg = FindArg(args, "V");
			this.align_sound = FindIntArg(args, "align_sound", 1) != 0;
			this.sound_group = FindArg(args, "group");
			
			// Flag words are searched from index 1, so an animation name in slot 0 is never
			// mistaken for a flag.
			bool silent = ArgsContain(args, "silent", 1);
			bool async = ArgsContain(args, "async", 1);
			bool stop = ArgsContain(args, "stop", 1);
			
			bool defined_mode = true;
			// mode stays Default and defined_mode false when no mode word is given. Loop, pingpong
			// and clampforever never end on their own, so they force async; once and default leave
			// the stage waiting for the animation.
			WrapMode mode = WrapMode.Default;

			// Задание режима
			if (ArgsContain(args, "loop", 1))
			{
				mode = WrapMode.Loop;
				async = true;
			}
			else if (ArgsContain(args, "pingpong", 1))
			{
				mode = WrapMode.PingPong;
				async = true;
			}
			else if (ArgsContain(args, "clamp", 1) || ArgsContain(args, "once", 1))
			{
				mode = WrapMode.Once;
			}
			else if (ArgsContain(args, "clampforever", 1))
			{
				mode = WrapMode.ClampForever;
				async = true;
			}
			else if (ArgsContain(args, "default", 1))
			{
				mode = WrapMode.Default;
			}
			else
				defined_mode = false;
				
			
				// Objects with no AnimBasic for this name are skipped. With stop and no mode word,
				// the animation is stopped and not tracked; otherwise it joins anims with the
				// chosen wrap mode.
				foreach (GameObject go in GatherObjects<GameObject>())
				{
					AnimBasic anim = AnimBasic.Create(go, this.anim_name);
					if (anim != null)
					{
						// silent enables only the animation component; otherwise all of the
						// object's components are enabled through EnableAllComponents, the same
						// call the show command uses.
						if (silent)
							anim.enabled = true;
						else
							go.EnableAllComponents(true, false, true, true);
							
						if (stop && !defined_mode)
							anim.Stop();
						else
						{
							anim.wrapMode = mode;
							anims.Add(anim);
						}
					}
				}

			// Controllers are reset before playback starts, so each parent takes over the pose its
			// child had.
			ResetController();			
			if (!stop || defined_mode)
				PlayWithSpeed();
			
			// При флаге async или stop команда завершается сразу, не дожидаясь анимации
			if (async || stop)
				this.is_finished = true;
		}

		private void PlayWithSpeed()
		{
			bool absolute_time = false;
			float spd;
			// Speed is chosen in priority order: the T0/T1 deadline, then T, then S scaled by the
			// global AnimSpeed. Example: loops 2 with 4 s left gives spd 0.5. The tiny floor on
			// the remaining time keeps a passed deadline from dividing by zero.
			if (this.endtime >= 0f)
			{
				float ct = ScenarioPlayer.SyncTime;
				spd = Mathf.Max(this.loops, 1) / Mathf.Max(this.endtime - ct, 1.4e-43f);
				absolute_time = true;
			}
			else if (!string.IsNullOrEmpty(this.time_arg))
			{
				spd = 1f / this.ParseFloatDefault(this.time_arg, 1);
				absolute_time = true;
			}
			else
				spd = this.ParseFloatDefault(this.speed_arg, 1) * ScenarioUtils.AnimSpeed;
			
			// Speed is clamped to ±1000, which also bounds the very large value produced once the
			// deadline has passed.
			if (Math.Abs(spd) > 1000f)
				spd = 1000f * Math.Sign(spd);

			float? play_time = null;
			if (!string.IsNullOrEmpty(this.time_start_arg))
				play_time = this.ParseFloatDefault(this.time_start_arg, 1);

			
			float max_length = 0f;
			for (int i = 0; i < this.anims.Count; i++)
			{
				AnimBasic anim = this.anims[i];
				
				anim.Play(spd, absolute_time);
				// From sets the start time on every animation after Play; an unparsable From value
				// gives 1.
				if (play_time.HasValue)
					anim.time = play_time.GetValueOrDefault();

				// Вычисляем максимальную длительность анимации в группе анимаций (с учетом скорости воспроизведения)
				if (absolute_time)
					max_length = Mathf.Max(max_length, Mathf.Abs(1f / spd));
				else
					max_length = Mathf.Max(max_length, anim.length / Mathf.Abs(spd));
			}
			
			// Направление воспроизведения задается знаком длительности
			max_length *= Mathf.Sign(spd);
			
			// With align_sound, the sound plays at the inverse of the signed group length, so a
			// reversed animation also flips the sign of the sound speed. The sound starts again on
			// every pass, because Update calls this method once per loop.
			float sound_volume = ParseFloatDefault(this.sound_volume_arg, 1f);
			if (align_sound)
				Audio.PlaySound(this.anim_name, sound_volume, 1f / max_length, true, false, null, this.sound_group);
			else
				Audio.PlaySound(this.anim_name, sound_volume, 1f, false, false, null, this.sound_group);
		}
		
		/// <summary>
		/// Moves each animated object's parent to the child's world position, world rotation and
		/// local scale, then sets the child's local values to identity. The pose the animation
		/// reached therefore stays in place while the next pass starts from zero. Objects without a
		/// parent are skipped.
		/// </summary>
		private void ResetController()
		{
			if (!reset_position && !reset_rotation && !reset_scale)
				return;
			
			for (int i = 0; i < this.anims.Count; i++)
			{
				Transform anim_tm = this.anims[i].transform;
				Transform anim_controller = anim_tm.parent;
				if (anim_controller == null)
					continue;
				
				if (reset_position)
				{
					anim_controller.position = anim_tm.position;
					anim_tm.localPosition = Vector3.zero;
				}
				if (reset_rotation)
				{
					anim_controller.rotation = anim_tm.rotation;
					anim_tm.localRotation = Quaternion.identity;
				}
				if (reset_scale)
				{
					anim_controller.localScale = anim_tm.localScale;
					anim_tm.localScale = Vector3.one;
				}
			}
		}

		public override void Update()
		{
			if (is_finished)
				return;
			
			// На проигрывании анимации нужно сделать синхронизацию
			if (!all_anims_finished)
			{
				// The group counts as finished only when no animation is both active and playing;
				// the pause P is measured from this moment.
				bool play_anim = false;
				for (int i = 0; i < this.anims.Count; i++)
				{
					AnimBasic amt = this.anims[i];
					play_anim |= amt.isActive && amt.isPlaying;
				}
				if (!play_anim)
				{
					this.all_anims_finished = true;
					this.interloop_time = Time.time + ParseFloatDefault(pause_arg, 0f);
				}
			}
			if (this.all_anims_finished && Time.time >= interloop_time)
			{
				// The reset runs before the loop count is checked, so the final pose is carried
				// over even on the last pass.
				ResetController();
				// Passes are counted down here; with L=1 the first pass ends the stage, and with L=0
				// it loops for ever.
				if (this.loops > 0 && --this.loops == 0)
				{
					this.is_finished = true;
					return;
				}
				this.PlayWithSpeed();
				this.all_anims_finished = false;
			}
		}
	}
}

using Beldero.Utils;
using UnityEngine;

/// <summary>
/// Settings the scenario commands share, and the GUI's one-shot sounds.
/// </summary>
public static class ScenarioUtils
{
	/// <summary>
	/// Multiplies the speed of animations and sounds started without a fixed duration; "animspeed"
	/// sets it, and it is back to 1 at each scenario start and scene load.
	/// </summary>
	public static float AnimSpeed = 1f;

	/// <summary>
	/// How long voices still speaking fade out when a new voice starts; negative lets them go on.
	/// </summary>
	public static float VoiceFadeTime = 0.25f;

	public static AudioController.Sound PlaySound(AudioClip clip, float volume = 1f)
	{
		return Audio.PlaySound(clip, volume, 1f, false, false, null, Audio.GroupName_Sound);
	}
}

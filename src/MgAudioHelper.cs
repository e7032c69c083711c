using UnityEngine;

/// <summary>
/// The UI's click sound.
/// </summary>
public static class MgAudioHelper
{
	/// <summary>
	/// Plays the clip, or without one the click named in the settings (ui.uriClick).
	/// </summary>
	public static void Click(float volume = 1f, AudioClip clip = null)
	{
		if (clip == null)
			clip = Resources.Load<AudioClip>(AppSettings.instance.ui.uriClick);
		ScenarioUtils.PlaySound(clip, volume);
	}
}

using UnityEngine;

/// <summary>
/// The UI click: the clip the app settings name (AppSettings.ui.uriClick in Resources), or one given,
/// played on one audio source kept across scenes.
/// </summary>
public static class MgAudioHelper
{
    static AudioSource _source;
    static AudioClip _click;

    public static void Click()
    {
        Click(1f, null);
    }

    public static void Click(float volume, AudioClip clip = null)
    {
        if (clip == null)
        {
            if (_click == null)
                _click = Resources.Load<AudioClip>(AppSettings.instance.ui.uriClick);
            clip = _click;
        }
        if (clip == null)
            return;
        if (_source == null)
        {
            var go = new GameObject("MgAudioHelper");
            Object.DontDestroyOnLoad(go);
            _source = go.AddComponent<AudioSource>();
        }
        _source.PlayOneShot(clip, volume);
    }
}

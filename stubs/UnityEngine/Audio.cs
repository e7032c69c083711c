// Stand-in for the Unity engine's audio: AudioClip (a blank placeholder with a name and a length), AudioSource (plays
// for its clip's length at its pitch on the frame clock; nothing is heard) and AudioListener.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int samples { get { return (int)(length * frequency); } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float _time, _pitch = 1f;
        bool _playing;
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float spatialBlend;
        public AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying { get { return _playing; } }
        /// <summary>Unity keeps the pitch within -3..3.</summary>
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }
        public float time { get { return _time; } set { _time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); } }
        public int timeSamples
        {
            get { return clip == null ? 0 : Mathf.Min((int)(_time * clip.frequency), clip.samples); }
            set { time = clip == null ? 0f : (float)value / clip.frequency; }
        }

        /// <summary>Plays from the current position (0 after Stop or the end of the clip).</summary>
        public void Play() { _playing = clip != null; }
        public void Pause() { _playing = false; }
        public void UnPause() { Play(); }
        public void Stop() { _playing = false; _time = 0f; }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }

        /// <summary>Audio runs on real time, whatever the time scale.</summary>
        void Update()
        {
            if (!_playing) return;
            float len = clip.length;
            _time += Time.unscaledDeltaTime * _pitch;
            if (_time < len && _time > 0f) return;
            if (loop && len > 0f) _time = ((_time % len) + len) % len;
            else if (_time >= len || _pitch < 0f) Stop();
        }
    }
}

// Stand-in for the Unity engine's AudioClip and AudioSource: a clip is a length, and a source "plays"
// for its clips' lengths on the frame clock. Nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float _playingUntil = -1f;

        public bool isPlaying { get { return Time.time < _playingUntil; } }

        /// <summary>Plays the clip over whatever the source is playing, at volumeScale.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            _playingUntil = Mathf.Max(_playingUntil, Time.time + clip.length);
        }
    }
}

using System.Linq;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// Sounds by name over AudioController: clips come from Resources "Sounds/&lt;name&gt;" (voices as
    /// "Sounds/&lt;lang&gt;/&lt;name&gt;"), played in the group of sounds, voices or music.
    /// </summary>
    public static class Audio
    {
        public const string GroupName_Sound = "Sound";
        public const string GroupName_Voice = "Voice";
        public const string GroupName_Music = "Music";
        const string SoundsPath = "Sounds/";

        public static float SoundVolume
        {
            get { return AudioController.GetGroup(GroupName_Sound).volume; }
            set { AudioController.GetGroup(GroupName_Sound).volume = value; }
        }

        public static float VoiceVolume
        {
            get { return AudioController.GetGroup(GroupName_Voice).volume; }
            set { AudioController.GetGroup(GroupName_Voice).volume = value; }
        }

        public static float MusicVolume
        {
            get { return AudioController.GetGroup(GroupName_Music).volume; }
            set { AudioController.GetGroup(GroupName_Music).volume = value; }
        }

        /// <summary>
        /// Null when there is no clip of that name.
        /// </summary>
        public static AudioController.Sound PlaySound(string name, float volume, float speed, bool prec_mode, bool loop, float? loop_from, string group)
        {
            AudioClip clip = Resources.Load<AudioClip>(SoundsPath + name);
            if (clip == null)
                return null;
            return PlaySound(clip, volume, speed, prec_mode, loop, loop_from, group);
        }

        /// <summary>
        /// Plays the clip in the group (the sounds' group when none is given). speed is a pitch, or
        /// with prec_mode passes of the clip per second, so the clip lasts 1/speed seconds; a
        /// negative speed plays it backwards. loop_from is the time in the clip to start at.
        /// </summary>
        public static AudioController.Sound PlaySound(AudioClip clip, float volume, float speed, bool prec_mode, bool loop, float? loop_from, string group)
        {
            if (clip == null)
                return null;
            if (string.IsNullOrEmpty(group))
                group = GroupName_Sound;
            AudioController.Sound sound = AudioController.Play(group, clip, prec_mode ? speed * clip.length : speed, loop);
            if (sound == null)
                return null;
            sound.volume = volume;
            if (loop_from.HasValue)
                sound.time = loop_from.Value;
            return sound;
        }

        /// <summary>
        /// A playing sound of the clip with that name, or null.
        /// </summary>
        public static AudioController.Sound FindSound(string name)
        {
            return AudioController.Find(name).FirstOrDefault();
        }

        /// <summary>
        /// Stops and removes every sound of the clip with that name.
        /// </summary>
        public static void AbortSound(string name)
        {
            foreach (AudioController.Sound sound in AudioController.Find(name).ToList())
                sound.Destroy();
        }
    }
}

using UnityEngine;

namespace Beldero.Utils
{
    public static class Anim
    {
        /// <summary>
        /// Plays an object's clip, as the scenario's "anim" does, with the sound of the same name;
        /// align_sound stretches the sound over the pass. Null when the object has no such clip.
        /// </summary>
        public static AnimBasic PlayWithSound(this GameObject go, string clip_name, float speed = 1f, bool absolute_time = false,
            WrapMode mode = WrapMode.Default, float volume = 1f, string group = null, bool align_sound = true)
        {
            AnimBasic anim = AnimBasic.Create(go, clip_name);
            if (anim == null)
                return null;
            anim.wrapMode = mode;
            anim.Play(speed, absolute_time);
            float passes_per_second = absolute_time ? speed : speed / anim.length;
            Audio.PlaySound(clip_name, volume, align_sound ? passes_per_second : speed, align_sound, false, null, group);
            return anim;
        }
    }
}

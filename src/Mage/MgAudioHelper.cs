using UnityEngine;

namespace Mage
{
    /// <summary>
    /// The UI's click sound, under the name some callers use.
    /// </summary>
    public static class MgAudioHelper
    {
        public static void Click(float volume = 1f, AudioClip clip = null)
        {
            global::MgAudioHelper.Click(volume, clip);
        }
    }
}

// Stand-in for the Unity engine's UnityEngine.Audio mixer: an asset of named groups and exposed float parameters
// (Resources form: {"asset": "AudioMixer", "fields": {"groups": [{"asset": "AudioMixerGroup", "name": "Voice"}], "parameters": {"VoiceVolume": 0}}}).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        [SerializeField] AudioMixerGroup[] groups = new AudioMixerGroup[0];
        [SerializeField] Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly Dictionary<string, float> _set = new Dictionary<string, float>();

        /// <summary>The groups whose name contains subPath ("" gives them all).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g != null && g.name.Contains(subPath)).ToArray();
        }

        /// <summary>Only exposed parameters can be set; false for another name.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!parameters.ContainsKey(name)) return false;
            _set[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (!_set.TryGetValue(name, out value) && !parameters.TryGetValue(name, out value)) return false;
            return true;
        }

        /// <summary>Gives the parameter back its value from the asset.</summary>
        public bool ClearFloat(string name)
        {
            if (!parameters.ContainsKey(name)) return false;
            _set.Remove(name);
            return true;
        }
    }
}

// Stand-in for the Unity engine's DownloadHandlerAudioClip, UnityWebRequestMultimedia and AudioType:
// a WAV body becomes an AudioClip placeholder named after the URL's file, with the length and
// frequency its header gives.
namespace UnityEngine
{
    public enum AudioType { WAV = 20 }
}

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType _type;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _type = audioType;
        }

        public AudioClip audioClip { get; private set; }

        internal override string Receive(UnityWebRequest request, byte[] body, bool succeeded)
        {
            base.Receive(request, body, succeeded);
            if (!succeeded) return null;
            // RIFF/WAVE: "fmt " gives the sample rate and byte rate, "data" the size of the sound.
            if (_type != AudioType.WAV || body == null || body.Length < 12 || System.Text.Encoding.ASCII.GetString(body, 8, 4) != "WAVE")
                return "Error: Cannot create FMOD::Sound instance for resource " + request.url;
            int rate = 0, byteRate = 0;
            for (int at = 12; at + 8 <= body.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(body, at, 4);
                int size = System.BitConverter.ToInt32(body, at + 4);
                if (id == "fmt " && at + 20 <= body.Length) { rate = System.BitConverter.ToInt32(body, at + 12); byteRate = System.BitConverter.ToInt32(body, at + 16); }
                if (id == "data" && byteRate > 0)
                {
                    audioClip = new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(Caching.BundleName(request.url)), frequency = rate, length = (float)size / byteRate };
                    return null;
                }
                at += 8 + size + (size & 1);
            }
            return "Error: Cannot create FMOD::Sound instance for resource " + request.url;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }
}

// Stand-in for the Unity engine's legacy WWW class: its URL escaping (form encoding, UTF-8, a space
// as "+"), and a GET of the URL through the UnityWebRequest stand-in (real HTTP),
// waited on with yield return; LoadImageIntoTexture decodes a downloaded PNG into the texture, taking the
// image's size, as Unity does.
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }

        readonly UnityWebRequest _request;

        public WWW(string url)
        {
            _request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
            _request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !_request.isDone; } }

        public string error { get { return _request.error; } }

        public int bytesDownloaded { get { return (int)_request.downloadedBytes; } }

        /// <summary>Leaves the texture as it is, with an error logged, when the data is no PNG image.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (!texture.LoadImage(_request.downloadHandler.data))
                Debug.LogError("WWW.LoadImageIntoTexture: " + _request.url + " is no image");
        }
    }
}

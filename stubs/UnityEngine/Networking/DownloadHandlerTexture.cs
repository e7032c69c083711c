// Stand-in for the Unity engine's DownloadHandlerTexture and UnityWebRequestTexture: the body is
// read as a PNG image into a Texture2D of the image's size and pixels (ImageConversion.LoadImage).

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override string Receive(UnityWebRequest request, byte[] body, bool succeeded)
        {
            base.Receive(request, body, succeeded);
            if (!succeeded) return null;
            var image = new Texture2D(2, 2);
            if (body == null || !image.LoadImage(body))
                return "Failed to decode the image data from " + request.url;
            texture = image;
            return null;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}

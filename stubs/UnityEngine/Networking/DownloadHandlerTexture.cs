// Stand-in for the Unity engine's DownloadHandlerTexture and UnityWebRequestTexture: the body is
// read as a PNG image into a Texture2D of the image's size (its pixels are left blank: nothing is
// drawn here).
using System;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override string Receive(UnityWebRequest request, byte[] body, bool succeeded)
        {
            base.Receive(request, body, succeeded);
            if (!succeeded) return null;
            // PNG: the 8-byte signature, then the IHDR chunk whose data starts with width and height (big-endian).
            if (body == null || body.Length < 24 || body[0] != 0x89 || body[1] != 'P' || body[2] != 'N' || body[3] != 'G')
                return "Failed to decode the image data from " + request.url;
            int width = (body[16] << 24) | (body[17] << 16) | (body[18] << 8) | body[19];
            int height = (body[20] << 24) | (body[21] << 16) | (body[22] << 8) | body[23];
            texture = new Texture2D(width, height);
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

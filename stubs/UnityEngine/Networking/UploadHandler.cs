// Stand-in for the Unity engine's UploadHandler/UploadHandlerRaw: the bytes a UnityWebRequest sends
// as its body, with their Content-Type.
namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}

// Stand-in for the Unity engine's SystemInfo: the device's graphics API. Nothing is rendered, so it is
// Unity's "Null" device, as in a run without graphics.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
    }
}

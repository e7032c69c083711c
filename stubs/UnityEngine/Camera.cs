// Stand-in for the Unity engine's Camera: an orthographic camera's screen-to-world maths; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Camera as an orthographic camera only: pixelRect and orthographicSize map
    /// screen points to world points and back, and nothing is drawn; clear flags, colour, culling
    /// and the texture are only stored.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }
    public enum CameraType { Game = 1 }

    public class RenderTexture : Object { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public CameraType cameraType { get { return CameraType.Game; } }

        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToArray(); } }

        /// <summary>
        /// The rectangle always scales by Screen, even with targetTexture set, whereas Unity sizes
        /// it by the texture.
        /// </summary>
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

        /// <summary>World units per screen pixel.</summary>
        float UnitsPerPixel { get { return 2f * orthographicSize / pixelRect.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            Vector3 local = new Vector3((p.x - r.x - r.width / 2f) * UnitsPerPixel, (p.y - r.y - r.height / 2f) * UnitsPerPixel, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / UnitsPerPixel + r.x + r.width / 2f, local.y / UnitsPerPixel + r.y + r.height / 2f, local.z);
        }

        /// <summary>A ray from the near plane along the camera's forward axis, through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(origin, transform.forward);
        }
    }
}

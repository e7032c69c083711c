using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// Flies the main camera: to frame objects (goFly, with the focuson settings) or to a saved state
    /// (loadCam), gliding along a Hermite curve in real time, so a changed time scale does not change it.
    /// Small screens (phones, wider than smallScreenAspect) have their own framing values.
    /// </summary>
    [MonoBehaviourSingleton(true, true, false)]
    public class SuperCam2 : MonoBehaviourSingleton<SuperCam2>
    {
        public class CamState
        {
            public float size;
            public Vector3 pos;
        }

        public float animDuration = 0.5f;
        /// <summary>The share of the screen's height (or width) that the framed objects fill.</summary>
        public float objectSpace = 1f, objectSpaceSmall = 1f;
        /// <summary>Where the objects sit from the screen's centre, in screen widths and heights.</summary>
        public float horizontalPos, horizontalPosSmall, verticalPos, verticalPosSmall;
        /// <summary>Frames the objects above the banners (calcBannersSize) instead of on the whole screen.</summary>
        public bool useUiSpace = true;
        /// <summary>Frames the objects' own renderers only, not their children's.</summary>
        public bool dontCheckChildInObjects;
        public List<GameObject> objectsForFocus = new List<GameObject>();
        /// <summary>The banners along the bottom of the screen.</summary>
        public List<GameObject> banners = new List<GameObject>();
        public float smallScreenAspect = 1.7f;

        /// <summary>The share of the screen's height the banners take.</summary>
        public float bannersSize;

        public bool flying { get; private set; }

        CamState from, to;
        float flyStart, flyTime;
        readonly SplineInterpolator spline = new SplineInterpolator(SplineType.Hermite);

        public bool getIsSmallScreen()
        {
            return Camera.main.aspect > smallScreenAspect;
        }

        public CamState saveCam()
        {
            Camera cam = Camera.main;
            return new CamState { size = cam.orthographicSize, pos = cam.transform.position };
        }

        public void loadCam(CamState state, float time)
        {
            from = saveCam();
            to = new CamState { size = state.size, pos = state.pos };
            flyStart = Time.realtimeSinceStartup;
            flyTime = time;
            flying = true;
            Glide();
        }

        /// <summary>Flies to frame objectsForFocus (their renderers, or their positions where they have none).</summary>
        public void goFly()
        {
            bool small = getIsSmallScreen();
            Bounds box = new Bounds();
            bool any = false;
            foreach (GameObject go in objectsForFocus)
            {
                if (go == null) continue;
                Renderer[] renderers = dontCheckChildInObjects ? go.GetComponents<Renderer>() : go.GetComponentsInChildren<Renderer>();
                if (renderers.Length == 0)
                    renderers = null;
                Bounds b = renderers == null ? new Bounds(go.transform.position, Vector3.zero) : renderers[0].bounds;
                if (renderers != null)
                    foreach (Renderer r in renderers) b.Encapsulate(r.bounds);
                if (any) box.Encapsulate(b); else box = b;
                any = true;
            }
            if (!any) return;

            Camera cam = Camera.main;
            float space = Mathf.Max(small ? objectSpaceSmall : objectSpace, 0.01f);
            float free = useUiSpace ? 1f - bannersSize : 1f;
            float size = Mathf.Max(box.extents.y, box.extents.x / cam.aspect) / space / free;
            float hpos = small ? horizontalPosSmall : horizontalPos, vpos = small ? verticalPosSmall : verticalPos;
            Vector3 pos = box.center - new Vector3(hpos * 2f * size * cam.aspect, (vpos - (1f - free) * 0.5f) * 2f * size, 0f);
            pos.z = cam.transform.position.z;
            loadCam(new CamState { size = size, pos = pos }, animDuration);
        }

        /// <summary>Measures the share of the screen's height the active banners take.</summary>
        public void calcBannersSize()
        {
            Camera cam = Camera.main;
            bannersSize = 0f;
            foreach (GameObject banner in banners)
            {
                if (banner == null || !banner.activeInHierarchy) continue;
                foreach (Renderer r in banner.GetComponentsInChildren<Renderer>())
                    bannersSize = Mathf.Max(bannersSize, r.bounds.size.y / (2f * cam.orthographicSize));
            }
        }

        void Update()
        {
            if (flying) Glide();
        }

        void Glide()
        {
            float t = flyTime <= 0f ? 1f : Mathf.Clamp01((Time.realtimeSinceStartup - flyStart) / flyTime);
            Vector4 w = spline[t];
            float a = w.x + w.y - w.w, b = w.z + 2f * w.w;
            Camera cam = Camera.main;
            cam.transform.position = from.pos * a + to.pos * b;
            cam.orthographicSize = from.size * a + to.size * b;
            if (t >= 1f) flying = false;
        }
    }
}

using System;
using System.Globalization;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Small scene and text helpers of the cross-promotion services.
    /// </summary>
    public static class CrossUtils
    {
        /// <summary>
        /// The object's component of type T; added first if it has none.
        /// </summary>
        public static T SafeAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static void SetParent(Transform child, Transform parent, bool worldPositionStays)
        {
            if (child == null) { return; }
            child.SetParent(parent, worldPositionStays);
        }

        public static void SetParent(Transform child, Transform parent)
        {
            SetParent(child, parent, true);
        }

        /// <summary>
        /// A tablet is a device whose shorter screen side is at least 6 inches.
        /// </summary>
        public static bool isTablet
        {
            get
            {
                float dpi = SysUtilsProxy.dpi;
                return dpi > 0f && Mathf.Min(Screen.width, Screen.height) / dpi >= 6f;
            }
        }

        /// <summary>
        /// Scales tr so that an object of origSize (at scale one) fits inside targetSize, keeping
        /// its proportions.
        /// </summary>
        public static void SetSize(Transform tr, Vector3 origSize, Vector3 targetSize)
        {
            if (tr == null || origSize.x <= 0f || origSize.y <= 0f) { return; }
            float scale = Mathf.Min(targetSize.x / origSize.x, targetSize.y / origSize.y);
            tr.localScale = new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// The world size of the box around the object's renderers (with the inactive ones when
        /// includeInactive); zero without renderers.
        /// </summary>
        public static Vector3 GetRendSize(GameObject obj, bool includeInactive)
        {
            Bounds bounds;
            return TryGetRendBounds(obj, includeInactive, out bounds) ? bounds.size : Vector3.zero;
        }

        public static bool TryGetRendBounds(GameObject obj, bool includeInactive, out Bounds bounds)
        {
            bounds = new Bounds();
            bool found = false;
            foreach (Renderer objRenderer in obj.GetComponentsInChildren<Renderer>(includeInactive))
            {
                if (!found) { bounds = objRenderer.bounds; }
                else { bounds.Encapsulate(objRenderer.bounds); }
                found = true;
            }
            return found;
        }

        public static void SetFirstFrameOfAnimation(Animation animation, string clipName)
        {
            SetFrameOfAnimation(animation, clipName, false);
        }

        public static void SetLastFrameOfAnimation(Animation animation, string clipName)
        {
            SetFrameOfAnimation(animation, clipName, true);
        }

        /// <summary>
        /// Poses the object at the clip's first or last frame without playing it.
        /// </summary>
        private static void SetFrameOfAnimation(Animation animation, string clipName, bool last)
        {
            AnimationState state = animation[clipName];
            animation.Stop();
            state.time = last ? state.length : 0f;
            state.enabled = true;
            state.weight = 1f;
            animation.Sample();
            state.enabled = false;
        }

        /// <summary>
        /// Reads a time saved as "yyyy.MM.dd HH:mm:ss.fff" in UTC (CPMgLocalPrefs.SetCurrentTimeOffset).
        /// Text in another form throws FormatException.
        /// </summary>
        public static DateTimeOffset ToUtcDateTime(this string value)
        {
            return DateTimeOffset.ParseExact(value, "yyyy.MM.dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }
    }
}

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

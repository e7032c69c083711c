/*
 * Assigns a new value to a field only when it differs from the current one and returns whether an
 * assignment happened. There is one variant for Color, one for structs using Equals and one for
 * reference types.
 */
using System;
using UnityEngine;

namespace SVGImporter.Utils {
    public static class SVGPropertyUtility {
        /// <summary>
        /// The channels are compared exactly, so any change in r, g, b or a counts.
        /// </summary>
        public static bool SetColor(ref Color currentValue, Color newValue) {
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct {
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        /// <summary>
        /// Two nulls count as equal, and a null current value always takes a non-null new one.
        /// </summary>
        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}

/*
 * Creates an array of the given length in which every slot holds the same value, one shared
 * instance for reference types.
 */
using UnityEngine;

namespace SVGImporter.Utils {
    public class SVGArrayUtils {
        public static T[] CreatePreinitializedArray<T>(T value, int length) {
            T[] array = new T[length];
            for (int i = 0; i < length; ++i)
                array[i] = value;
            return array;
        }
    }
}

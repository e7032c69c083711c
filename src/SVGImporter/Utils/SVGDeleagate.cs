/*
 * Reports whether a given handler is among the entries of a delegate's invocation list. Five
 * overloads cover Action with zero to four type arguments, and all share one body: a null source
 * or compare gives false, and otherwise each entry of source is compared to compare with Equals
 * until one matches.
 */
using System;
using UnityEngine;

namespace SVGImporter.Utils {
    public static class SVGDeleagate {
        /// <summary>
        /// Delegate equality needs the same delegate type, target and method, so the same method
        /// bound to another object, or an entry of a different delegate type, does not match. A
        /// combined compare holding several handlers is compared as a whole list, so it never
        /// equals a single entry.
        /// </summary>
        public static bool IsRegistered(Delegate source, Action compare) {
            if (source == null || compare == null)
                return false;
            Delegate[] invocationList = source.GetInvocationList();
            if (invocationList == null || invocationList.Length == 0)
                return false;
            for (int index = 0; index < invocationList.Length; ++index) {
                if (invocationList[index].Equals(compare))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This is the same search for one-argument handlers; the type argument only fixes the
        /// signature of compare.
        /// </summary>
        public static bool IsRegistered<T>(Delegate source, Action<T> compare) {
            if (source == null || compare == null)
                return false;
            var invocationList = source.GetInvocationList();
            if (invocationList == null || invocationList.Length == 0)
                return false;
            for (var index = 0; index < invocationList.Length; ++index) {
                if (invocationList[index].Equals(compare))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The two-, three- and four-argument forms below repeat the loop unchanged.
        /// </summary>
        public static bool IsRegistered<T1, T2>(Delegate source, Action<T1, T2> compare) {
            if (source == null || compare == null)
                return false;
            Delegate[] invocationList = source.GetInvocationList();
            if (invocationList == null || invocationList.Length == 0)
                return false;
            for (int index = 0; index < invocationList.Length; ++index) {
                if (invocationList[index].Equals(compare))
                    return true;
            }
            return false;
        }

        public static bool IsRegistered<T1, T2, T3>(Delegate source, Action<T1, T2, T3> compare) {
            if (source == null || compare == null)
                return false;
            Delegate[] invocationList = source.GetInvocationList();
            if (invocationList == null || invocationList.Length == 0)
                return false;
            for (int index = 0; index < invocationList.Length; ++index) {
                if (invocationList[index].Equals(compare))
                    return true;
            }
            return false;
        }

        public static bool IsRegistered<T1, T2, T3, T4>(Delegate source, Action<T1, T2, T3, T4> compare) {
            if (source == null || compare == null)
                return false;
            Delegate[] invocationList = source.GetInvocationList();
            if (invocationList == null || invocationList.Length == 0)
                return false;
            for (int index = 0; index < invocationList.Length; ++index) {
                if (invocationList[index].Equals(compare))
                    return true;
            }
            return false;
        }
    }
}

using UnityEngine;
using System.Collections.Generic;
    namespace Beldero.Utils
{
    /// <summary>
    /// Utilities similar to the legacy Object.FindObjectsOfType etc., able to include inactive objects.
    /// </summary>
    public static class SceneObjects
    {
        /// <summary>
        /// Objects carrying any of these flags are treated as non-scene (assets, editor-only or
        /// not-saved objects) and are skipped when inactive objects are included.
        /// </summary>
        static HideFlags NonSceneHideFlags = HideFlags.NotEditable | HideFlags.HideAndDontSave;

        /// <typeparam name="T">Any Component</typeparam>
        /// <param name="include_inactive">If false speed up slightly</param>
        public static IEnumerable<T> Components<T>(bool include_inactive = true) where T : Component
        {
            if (include_inactive)
            {
                // "Object/Component/ScriptableObject" are actually TypeFilter and should not find Coroutine which is Object type.
                // Unfortunately can't set to Component to exclude Coroutine, as this must allow ScriptableObject which is not Component.
                var found = Resources.FindObjectsOfTypeAll<T>();
                for (var i = 0; i < found.Length; ++i)
                {
                    T tr = found[i];
                    // Unity's overloaded == also reports destroyed objects as null, so entries
                    // destroyed since the array was built are skipped.
                    if (tr == null)
                        continue;

                    // FindObjectsOfTypeAll also returns prefab assets and hidden internal objects;
                    // any overlap with NonSceneHideFlags drops the object.
                    if ((tr.hideFlags & NonSceneHideFlags) != 0)
                        continue;

                    yield return tr;
                }
            }
            else
            {
                // This path returns only active objects, so no hide-flag filter is applied here.
                var found = Object.FindObjectsOfType<T>();
                for (var i = 0; i < found.Length; ++i)
                {
                    T tr = found[i];
                    if (tr == null)
                        continue;

                    yield return tr;
                }
            }
        }

        /// <summary>
        /// Find all GameObjects in scene, including: direct children, grand children, inactived GameObjects
        /// </summary>
        public static IEnumerable<GameObject> Objects(bool include_inactive = true)
        {
            if (include_inactive)
            {
                // "Object/Component/ScriptableObject" are actually TypeFilter and should not find Coroutine which is Object type.
                var found = Resources.FindObjectsOfTypeAll<GameObject>();
                for (var i = 0; i < found.Length; ++i)
                {
                    GameObject tr = found[i];
                    if (tr == null)
                        continue;

                    // Same null and hide-flag rules as Components, so both include_inactive paths
                    // stay consistent.
                    if ((tr.hideFlags & NonSceneHideFlags) != 0)
                        continue;

                    yield return tr;
                }
            }
            else
            {
                var found = Object.FindObjectsOfType<GameObject>();
                for (var i = 0; i < found.Length; ++i)
                {
                    GameObject tr = found[i];

                    yield return tr;
                }
            }
        }

        /// <summary>
        /// Find all Transforms in scene, including: direct children, grand children, inactived GameObjects
        /// </summary>
        public static IEnumerable<Transform> Transforms(bool include_inactive = true)
        {
            return Components<Transform>(include_inactive);
        }

        /// <summary>
        /// Every Transform is visited and its root collected into a HashSet, so a root shared by
        /// many children is returned once; order is unspecified.
        /// </summary>
        public static IEnumerable<Transform> Roots(bool include_inactive = true)
        {
            // Note: don't return GameObject. as they are difficult to combine.
            var results = new HashSet<Transform>();
            foreach (var tr in Components<Transform>(include_inactive))
            {
                results.Add(tr.root);
            }
            return results;
        }

        public static IEnumerable<GameObject> ByName(string name, bool include_inactive = true)
        {
            foreach (var go in Objects(include_inactive))
            {
                if (go.name == name)
                {
                    yield return go;
                }
            }
        }

        public static IEnumerable<GameObject> ByTag(string tag, bool include_inactive = true)
        {
            foreach (var go in Objects(include_inactive))
            {
                // CompareTag is used rather than comparing go.tag strings; passing a tag that is
                // not defined in the project throws in Unity.
                if (go.CompareTag(tag))
                {
                    yield return go;
                }
            }
        }

        /// <summary>
        /// Returns the first component found, preferring an active (or enabled) one over an inactive one.
        /// </summary>
        public static T FirstComponent<T>(bool include_inactive = true, bool checkOnlyGameObj=true) where T : Component
        {
            if (checkOnlyGameObj)
            {
                if (!include_inactive)
                    return GameObject.FindObjectOfType<T>();
                T firstInactive = null;
                foreach (var found in SceneObjects.Components<T>(include_inactive))
                {
                    // The first active hit wins at once; otherwise the earliest inactive one is
                    // kept and returned after the scan, or null if nothing matched.
                    if (found.gameObject.activeInHierarchy)
                        return found;
                    else if (firstInactive == null) firstInactive = found;
                }
                return firstInactive;
            }
            else
            {
                T firstInactiveComp = null;
                foreach (var found in SceneObjects.Components<T>(include_inactive))
                {
                    // Enabled state of the component itself decides here, not only whether its
                    // GameObject is active.
                    if (ObjectUtils.IsComponentEnabled(found, true))
                        return found;
                    else if (firstInactiveComp == null) firstInactiveComp = found;
                }
                return firstInactiveComp;
            }
        }
    }
}

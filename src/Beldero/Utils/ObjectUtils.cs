using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
    public static class ObjectUtils
    {
        /// <summary>
        /// A Behaviour, Renderer or Collider counts by its enabled flag, any other component as enabled;
        /// with checkGameObject its GameObject must also be active in the hierarchy.
        /// </summary>
        public static bool IsComponentEnabled(Component component, bool checkGameObject)
        {
            if (component == null)
            {
                return false;
            }
            if (checkGameObject && !component.gameObject.activeInHierarchy)
            {
                return false;
            }
            var behaviour = component as Behaviour;
            if (behaviour != null)
            {
                return behaviour.enabled;
            }
            var renderer = component as Renderer;
            if (renderer != null)
            {
                return renderer.enabled;
            }
            var collider = component as Collider;
            return collider == null || collider.enabled;
        }

        /// <summary>
        /// Switches a Behaviour, Renderer or Collider on or off; other components have no switch.
        /// </summary>
        public static void SetComponentEnabled(this Component component, bool enable)
        {
            var behaviour = component as Behaviour;
            if (behaviour != null)
            {
                behaviour.enabled = enable;
            }
            var renderer = component as Renderer;
            if (renderer != null)
            {
                renderer.enabled = enable;
            }
            var collider = component as Collider;
            if (collider != null)
            {
                collider.enabled = enable;
            }
        }

        /// <summary>
        /// Switches the object's components (with nested, its descendants' too): the Behaviours if
        /// behaviour is set, the Renderers and Colliders if nonBehaviour is.
        /// </summary>
        public static void EnableAllComponents(this GameObject go, bool enable, bool nested, bool nonBehaviour, bool behaviour)
        {
            Component[] components = nested ? go.GetComponentsInChildren<Component>(true) : go.GetComponents<Component>();
            foreach (Component component in components)
            {
                if (component is Behaviour ? behaviour : nonBehaviour)
                {
                    component.SetComponentEnabled(enable);
                }
            }
        }

        /// <summary>
        /// The first descendant (depth first) whose path below this transform ends with the given
        /// "/a/b/" segment, so "/b/" finds b at any depth and "/a/b/" a b right under an a.
        /// </summary>
        public static Transform FindPartial(this Transform root, string path)
        {
            var stack = new Stack<KeyValuePair<Transform, string>>();
            stack.Push(new KeyValuePair<Transform, string>(root, "/"));
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (current.Key != root && current.Value.EndsWith(path))
                {
                    return current.Key;
                }
                for (int i = current.Key.childCount - 1; i >= 0; i--)
                {
                    Transform child = current.Key.GetChild(i);
                    stack.Push(new KeyValuePair<Transform, string>(child, current.Value + child.name + "/"));
                }
            }
            return null;
        }

        /// <summary>
        /// The names from the scene root down to this transform: "Root/Child/Sub".
        /// </summary>
        public static string HierarchyPath(this Transform transform)
        {
            string path = transform.name;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// Calls the action for each T on the transform (with includeRoot) and its descendants, depth first;
        /// inactive objects only with includeInactive.
        /// </summary>
        public static void WalkHierarchy<T>(Transform root, System.Action<T> action, bool includeRoot, bool includeInactive) where T : Component
        {
            if (!includeInactive && !root.gameObject.activeInHierarchy)
            {
                return;
            }
            if (includeRoot)
            {
                foreach (T component in root.GetComponents<T>())
                {
                    action(component);
                }
            }
            for (int i = 0; i < root.childCount; i++)
            {
                WalkHierarchy(root.GetChild(i), action, true, includeInactive);
            }
        }

        /// <summary>Every transform under the root (the root too), inactive ones included.</summary>
        public static void WalkHierarchy(Transform root, System.Action<Transform> action)
        {
            WalkHierarchy<Transform>(root, action, true, true);
        }

        /// <summary>Destroys the transform's object.</summary>
        public static void Dispose(Transform transform)
        {
            Object.Destroy(transform.gameObject);
        }

        public static Color SetA(this Color color, float a)
        {
            color.a = a;
            return color;
        }
    }
}

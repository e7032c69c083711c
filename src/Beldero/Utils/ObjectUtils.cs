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
    }
}

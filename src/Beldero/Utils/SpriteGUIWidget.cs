using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// A sprite the sprite GUI lets the pointer press. CollisionMode says where it is hit: nowhere, anywhere
    /// on its sprite (or its 2D collider), or only where the sprite is more opaque than AlphaThreshold.
    /// </summary>
    public class SpriteGUIWidget : MonoBehaviour
    {
        public enum CollisionModes
        {
            None,
            Bounds,
            Alpha,
        }

        [SerializeField]
        CollisionModes collisionMode = CollisionModes.Bounds;
        public float AlphaThreshold = 0.5f;

        public CollisionModes CollisionMode
        {
            get { return collisionMode; }
            set { collisionMode = value; }
        }

        public bool HitBy(Ray ray, float distance)
        {
            return collisionMode != CollisionModes.None
                && transform.DetectSpriteCollision(collisionMode == CollisionModes.Alpha ? AlphaThreshold : -1f, ray, distance, default(Bounds));
        }
    }
}

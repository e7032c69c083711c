// Stand-in for the Unity engine's physics queries: 3D colliders as the boxes they fill, 2D colliders as
// areas in their object's plane, Physics.Raycast, Physics2D.GetRayIntersection and the layer names.
// Nothing is simulated.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The world-space box the collider fills: a point at the object for a collider of no shape.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>A ray against this collider alone; a disabled or inactive one, or a ray starting inside it, misses.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float distance;
            if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out distance) || distance < 0f || distance > maxDistance)
                return false;
            hitInfo = new RaycastHit { collider = this, distance = distance, point = ray.GetPoint(distance) };
            return true;
        }

        /// <summary>The axis-aligned world box around a local box of the transform.</summary>
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            var box = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                box.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return box;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return WorldBox(transform, center, size); } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit along the ray among the enabled colliders of active objects on the mask's layers.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public Vector2 offset;

        /// <summary>Whether the world point (in the collider's plane) lies in the collider's area; a shape of no area has none.</summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }

        /// <summary>The point in the collider's local space, its offset taken away.</summary>
        protected Vector2 LocalPoint(Vector2 point)
        {
            return (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 p = LocalPoint(point);
            return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public float distance { get; set; }
        public Vector2 point { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest 2D collider that the 3D ray pierces: where the ray crosses the collider's plane (its object's z),
        /// the point must lie in its area.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            var best = default(RaycastHit2D);
            if (ray.direction.z == 0f) return best;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
                Vector3 p = ray.GetPoint(t);
                if (t >= 0f && t <= distance && (best.collider == null || t < best.distance) && c.OverlapPoint(p))
                    best = new RaycastHit2D { collider = c, distance = t, point = p };
            }
            return best;
        }
    }
}

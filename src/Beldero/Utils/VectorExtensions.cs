using UnityEngine;

namespace Beldero.Utils
{
    public static class VectorExtensions
    {
        /// <summary>Component-wise product.</summary>
        public static Vector2 Mul(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

        /// <summary>Component-wise quotient.</summary>
        public static Vector2 Div(Vector2 a, Vector2 b) { return new Vector2(a.x / b.x, a.y / b.y); }

        public static Vector3 To3D(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        public static Vector2 To2D(Vector3 v) { return new Vector2(v.x, v.y); }

        /// <summary>The bounds' box seen along z.</summary>
        public static Rect ToRect(Bounds b) { return new Rect(b.min.x, b.min.y, b.size.x, b.size.y); }

        /// <summary>A corner: ix and iy 0 for the minimum side, 1 for the maximum.</summary>
        public static Vector2 vertex(Rect r, int ix, int iy) { return new Vector2(ix == 0 ? r.xMin : r.xMax, iy == 0 ? r.yMin : r.yMax); }

        /// <summary>The rect grown to hold the point.</summary>
        public static Rect Encapsulate(Rect r, Vector2 p)
        {
            float xMin = Mathf.Min(r.xMin, p.x), yMin = Mathf.Min(r.yMin, p.y);
            return new Rect(xMin, yMin, Mathf.Max(r.xMax, p.x) - xMin, Mathf.Max(r.yMax, p.y) - yMin);
        }
    }
}

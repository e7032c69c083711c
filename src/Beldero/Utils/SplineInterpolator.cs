using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// The weights (summing to 1) of four control points p0..p3 at t (0..1) on the curve's segment from p1
    /// (t=0) to p2 (t=1). Hermite is the cubic Hermite curve whose tangents at p1 and p2 are taken from the
    /// neighbours, (p2-p0)/2 and (p3-p1)/2; Linear is the straight line from p1 to p2.
    /// </summary>
    public class SplineInterpolator
    {
        readonly SplineType type;

        public SplineInterpolator(SplineType type)
        {
            this.type = type;
        }

        public Vector4 this[float t]
        {
            get
            {
                if (type == SplineType.Linear)
                    return new Vector4(0f, 1f - t, t, 0f);
                float t2 = t * t, t3 = t2 * t;
                return new Vector4(0.5f * (-t3 + 2f * t2 - t), 0.5f * (3f * t3 - 5f * t2 + 2f),
                    0.5f * (-3f * t3 + 4f * t2 + t), 0.5f * (t3 - t2));
            }
        }
    }
}

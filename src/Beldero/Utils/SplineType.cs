/*
 * Interpolation kinds for splines: linear, cubic, Catmull-Rom and Hermite.
 */
namespace Beldero.Utils
{
    public enum SplineType
    {
        Linear,
        Cubic,
        Catmull,
        Hermite
    }
}

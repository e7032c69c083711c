/*
 * Formulas for reducing a color to one gray value.
 */
namespace Beldero.Utils
{
    public enum GrayscaleMode
    {
        Lightness,
        Luminosity,
        Average,
        Perceived,
        W3C
    }
}

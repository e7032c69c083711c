using System;

namespace Mage.Effects
{
    /// <summary>
    /// Default parameters of the screen fading (nothing reads them yet).
    /// </summary>
    [Serializable]
    public class FadingParams
    {
    }
}

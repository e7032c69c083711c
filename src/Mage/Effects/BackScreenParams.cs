using System;
using UnityEngine;

namespace Mage.Effects
{
    /// <summary>
    /// The dimming backdrop behind a view: its colour.
    /// </summary>
    [Serializable]
    public class BackScreenParams
    {
        public Color color;
    }
}

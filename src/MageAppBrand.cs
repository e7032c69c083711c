using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppBrand
{
    /// <summary>
    /// BELDERO is 2 and TALNETOR is 3 by sequence; PUBLISHER jumps to 6.
    /// </summary>
    MAGE = 1,
    BELDERO,
    TALNETOR,
    PUBLISHER = 6
}

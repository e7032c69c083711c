/*
 * Screen aspect ratios; AspectOthers is -2, so Aspect4by3 is 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppAspectRatio
{
    AspectOthers = -2,
    Aspect5by4,
    Aspect4by3,
    Aspect3by2,
    Aspect16by10,
    Aspect16by9,
    Aspect19by9
}

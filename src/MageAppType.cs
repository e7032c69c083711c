/*
 * App pricing models; freemium is 0 and paywall is 4.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppType
{
    freemium,
    paid,
    free,
    paywall = 4
}

/*
 * Target platforms with fixed values; unityeditor is 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppPlatform
{
    unityeditor,
    ios = 8,
    android = 11,
    wsa = 18,
    tvos = 31
}

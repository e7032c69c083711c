/*
 * Stores: std 1, apple 2, google 3, appletv 4, amazon 5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppStore
{
    std = 1,
    apple,
    google,
    amazon = 5,
    appletv = 4
}

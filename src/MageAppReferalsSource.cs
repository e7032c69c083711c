/*
 * Referral sources: Push is 0, Cross 1, Other 5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppReferalsSource
{
    Push,
    Cross,
    Other = 5
}

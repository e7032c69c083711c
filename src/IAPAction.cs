/*
 * Purchase screen actions; values 5 is skipped, PurchasePick is 6.
 */
using UnityEngine;

[System.Serializable]
public enum IAPAction
{
    None = 0,
    Close = 1,
    Restore = 2,
    Purchase = 3,
    PurchaseFull = 4,
    PurchasePick = 6,
}

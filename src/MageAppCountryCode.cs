/*
 * Country codes keyed by ISO 3166-1 numeric values, such as US = 840 and JP = 392.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppCountryCode
{
    /// <summary>
    /// UN is 0, which matches none of the listed countries.
    /// </summary>
    UN = 0,
    /// <summary>
    /// Declaration order is not numeric order (GB 826 follows US 840), so compare by value, not
    /// position.
    /// </summary>
    AU = 36,
    AT = 40,
    BR = 76,
    BE = 56,
    BY = 112,
    CA = 124,
    CN = 156,
    TW = 158,
    FR = 250,
    DE = 276,
    HK = 344,
    IL = 376,
    IN = 356,
    ID = 360,
    IT = 380,
    JP = 392,
    KZ = 398,
    KR = 410,
    MY = 458,
    MX = 484,
    PT = 620,
    RU = 643,
    SG = 702,
    ES = 724,
    CH = 756,
    TH = 764,
    TR = 792,
    UA = 804,
    US = 840,
    GB = 826,
    UZ = 860,
    CL = 152,
    PE = 604,
    PL = 616,
    AR = 32,
    ZA = 710,
    CO = 170,
    PH = 608,
    LV = 428,
    NL = 528,
    IE = 372,
    CZ = 203,
    CR = 188,
    NZ = 554,
    HU = 348,
    SK = 703,
    RO = 642,
    FI = 246,
    BO = 68,
    UY = 858,
    SE = 752,
    NO = 578
}

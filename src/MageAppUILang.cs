/*
 * UI languages with fixed values; none is 0.
 */
using System;

[Serializable]
public enum MageAppUILang {
    none = 0,
    en = 1,
    ru = 2,
    ja = 3,
    fr = 4,
    es = 5,
    it = 6,
    pt = 7,
    de = 8,
    zh = 9,
    ko = 10,
    tr = 11,
    uk = 12,
    hi = 13,
    id = 14,
    ms = 15,
    /// <summary>
    /// Regional codes are the base language times 100 plus an index, e.g. msMY 1501 / 100 = 15 =
    /// ms.
    /// </summary>
    enGB = 101,
    enAU = 102,
    esMX = 501,
    ptBR = 701,
    deAT = 801,
    zhTW = 901,
    msMY = 1501
}

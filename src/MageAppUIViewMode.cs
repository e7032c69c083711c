using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View kinds as bit flags; Normal is 0 and every other member is a separate power of two.
/// </summary>
[Flags]
[Serializable]
public enum MageAppUIViewMode
{
    Normal = 0,
    /// <summary>
    /// Members combine with |, e.g. InAppView | ParentalGateView = 512 + 16 = 528.
    /// </summary>
    InfoView = 1,
    HelpView = 2,
    SettingsView = 4,
    CrossPromotionView = 8,
    ParentalGateView = 16,
    BuyFullVersionView = 32,
    FadingView = 64,
    ReviewView = 128,
    InfoWithInAppView = 256,
    InAppView = 512,
    InAppActionView = 1024,
    SceneObjectView = 2048,
    PlayMakerView = 4096,
    DummyView = 8192,
    AppLinksView = 16384
}

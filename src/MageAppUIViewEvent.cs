/*
 * UI view lifecycle events, with values set apart from declaration order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppUIViewEvent
{
    None,
    LangUI,
    BeforeCreateUIView = 5,
    /// <summary>
    /// Values follow the previous member: CancelCreateUIView is 6, ShowUIView 3, CloseUIView 4.
    /// </summary>
    CancelCreateUIView,
    CreateUIView = 2,
    ShowUIView,
    CloseUIView,
    AfterCloseUIView = 7
}

/*
 * Contract for opening and closing a parental gate view, where callers supply a callback that
 * receives a MonoBehaviour on success and optionally ones for reject or close.
 */
using System;
using UnityEngine;

public interface IParentalGateService
{
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess);

    /// <summary>
    /// Overloads add a position and scale for the view, given as Vector3.
    /// </summary>
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView);

    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView, Vector3 localScaleUIView);

    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject);

    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Vector3 positionUIView, Vector3 localScaleUIView);

    /// <summary>
    /// Variant taking an optional parent GameObject; parent and reject callback both default to
    /// null.
    /// </summary>
    bool CreateUIView2(Action<MonoBehaviour> parentalGateSuccess, GameObject parentUIView = null, Action<MonoBehaviour> parentalGateReject = null);

    bool CloseUIView();

    /// <summary>
    /// Overload with success, reject and close callbacks, and no placement.
    /// </summary>
    bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Action<MonoBehaviour> parentalGateClose);
}

/*
 * Base parental gate view that ends in one of three ways (success, reject or close) and then
 * destroys its own GameObject. Each ending first clears the ParentalGateView flag in
 * AppState.instance.uiViewMode. It then raises the matching C# event, and sends a named Messenger
 * broadcast if that name is registered. _isDestroying marks that an ending has begun, so later
 * ending calls and subclass gesture handlers can ignore further input.
 */
using UnityEngine;
using System;

public class BaseParentalGateController : MonoBehaviour {
    public event Action<MonoBehaviour> parentalGateSuccessEvent;
    public event Action<MonoBehaviour> parentalGateRejectEvent;
    public event Action<MonoBehaviour> parentalGateCloseEvent;

    protected CloseUIView _closeUIView;
    protected bool _isDestroying;

    public bool IsDestroying { get { return _isDestroying; } }

    /// <summary>
    /// Takes a gesture result: true raises success with no click sound, and false plays the click
    /// and raises reject.
    /// </summary>
    public void DoAction(bool passParentalGate) {
        AppState appState = AppState.instance;
        appState.uiViewMode &= ~MageAppUIViewMode.ParentalGateView;
        if (passParentalGate) {
            OnParentalGateSuccess(this);
        } else {
            MgAudioHelper.Click(1f, null);
            OnParentalGateReject(this);
        }
        _isDestroying = true;
        Destroy(gameObject);
    }

    public void RejectParentalGate() {
        // Once any ending has begun, this returns at once, so a later Escape or service
        // CloseUIView does not raise a second ending.
        if (_isDestroying) {
            return;
        }
        AppState appState = AppState.instance;
        appState.uiViewMode &= ~MageAppUIViewMode.ParentalGateView;
        OnParentalGateReject(this);
        _isDestroying = true;
        MgAudioHelper.Click(1f, null);
        Destroy(gameObject);
    }

    public void CloseParentalGate() {
        if (_isDestroying) {
            return;
        }
        AppState appState = AppState.instance;
        appState.uiViewMode &= ~MageAppUIViewMode.ParentalGateView;
        OnParentalGateClose(this);
        _isDestroying = true;
        MgAudioHelper.Click(1f, null);
        Destroy(gameObject);
    }

    protected void OnParentalGateSuccess(MonoBehaviour sender) {
        if (parentalGateSuccessEvent != null) {
            parentalGateSuccessEvent(sender);
        }
        // The event table check sends the named broadcast only when something has registered that
        // name.
        if (Messenger.eventTable.ContainsKey("mg_pgSuccess")) {
            Messenger.Broadcast("mg_pgSuccess");
        }
    }

    protected void OnParentalGateClose(MonoBehaviour sender) {
        if (parentalGateCloseEvent != null) {
            parentalGateCloseEvent(this);
        }
        if (Messenger.eventTable.ContainsKey("mg_pgClose")) {
            Messenger.Broadcast("mg_pgClose");
        }
    }

    protected void OnParentalGateReject(MonoBehaviour sender) {
        if (parentalGateRejectEvent != null) {
            parentalGateRejectEvent(this);
        }
        if (Messenger.eventTable.ContainsKey("mg_pgReject")) {
            Messenger.Broadcast("mg_pgReject");
        }
    }

    void Update() {
        // Escape is treated as close, and ResetInputAxes first resets the rest of this frame's
        // input.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Input.ResetInputAxes();
            CloseParentalGate();
        }
    }
}

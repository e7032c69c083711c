/*
 * Loads the parental gate prefab from Resources, shows it, and wires caller callbacks to its
 * BaseParentalGateController events. Each CreateUIView variant follows the same order. It returns
 * false with no broadcast while a gate is already showing. Otherwise it loads the language- and
 * orientation-specific prefab, falling back to the orientation-only one, then instantiates and
 * places it, scales it in most variants, and subscribes the callbacks. Finally it broadcasts
 * mg_pgShowUIView with whether creation succeeded. _uiView keeps the last instance so that
 * CloseUIView can reject it later.
 */
using UnityEngine;
using System;

public class ParentalGateService : IParentalGateService {
    const string UriParentalPrefab = "UI/ParentalGateUIView";

    /// <summary>
    /// Holds the loaded prefab briefly and then the instance; Unity's null comparison makes it null
    /// again once that instance is destroyed.
    /// </summary>
    GameObject _uiView;

    /// <summary>
    /// Fallback path without the language suffix: only _P is added, when the screen is portrait or
    /// square.
    /// </summary>
    string safeUri {
        get {
            string uri = UriParentalPrefab;
            if (Screen.width <= Screen.height) {
                uri += "_P";
            }
            return uri;
        }
    }

    string uri {
        get {
            MageAppUILang uiLang = AppState.instance.currentLang;
            string uri = UriParentalPrefab;
            // Languages other than en and ru get _uni: de on a portrait screen gives
            // UI/ParentalGateUIView_uni_P, and ru in landscape gives UI/ParentalGateUIView.
            if (uiLang != MageAppUILang.en && uiLang != MageAppUILang.ru) {
                uri += "_uni";
            }
            if (Screen.width <= Screen.height) {
                uri += "_P";
            }
            return uri;
        }
    }

    public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }
        Camera cam = Camera.main;
        // If the language-specific prefab is missing, safeUri is tried; if both are missing,
        // nothing is created and false is broadcast and returned.
        _uiView = Resources.Load<GameObject>(uri);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }

        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            // Placed one unit along world forward from the main camera's position.
            _uiView.transform.position = cam.transform.position + Vector3.forward;
            // ScaleUnitToPoint(cam) times (1,1,0) plus (0,0,1) gives (s,s,1), which is multiplied
            // componentwise into the prefab scale; s = 2 on prefab scale (1,1,1) gives (2,2,1),
            // leaving depth unchanged.
            _uiView.transform.localScale = Vector3.Scale(MgCommonUtils.ScaleUnitToPoint(cam) * (Vector3.right + Vector3.up) + Vector3.forward, _uiView.transform.localScale);
            // The prefab root must carry a BaseParentalGateController or a subclass, since the
            // GetComponent result is used directly.
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
        }
        bool isCreated = _uiView != null;
        // The broadcast also happens on failure, carrying false.
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    /// <summary>
    /// Variant for callers that choose the world position; it does not read the main camera.
    /// </summary>
    public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }
        _uiView = Resources.Load<GameObject>(uri);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }
        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            // The caller's world position is used as is, and the prefab's own scale is kept.
            _uiView.transform.position = positionUIView;
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
        }
        bool isCreated = _uiView != null;
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView, Vector3 localScaleUIView) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }
        _uiView = Resources.Load<GameObject>(uri);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }
        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            _uiView.transform.position = positionUIView;
            // Scale is replaced outright rather than multiplied into the prefab scale.
            _uiView.transform.localScale = localScaleUIView;
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
        }
        bool isCreated = _uiView != null;
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }
        Camera cam = Camera.main;
        _uiView = Resources.Load<GameObject>(uri);

        Debug.Log(_uiView);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }

        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            _uiView.transform.position = cam.transform.position + Vector3.forward;
            _uiView.transform.localScale = Vector3.Scale(MgCommonUtils.ScaleUnitToPoint(cam) * (Vector3.right + Vector3.up) + Vector3.forward, _uiView.transform.localScale);
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
            // A null success callback is harmless, since adding null to an event changes nothing.
            if (parentalGateReject != null) {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
        }
        bool isCreated = _uiView != null;
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    /// <summary>
    /// Camera-placed variant that wires success plus an optional reject and an optional close.
    /// </summary>
    public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Action<MonoBehaviour> parentalGateClose) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }
        Camera cam = Camera.main;
        _uiView = Resources.Load<GameObject>(uri);

        Debug.Log(_uiView);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }

        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            _uiView.transform.position = cam.transform.position + Vector3.forward;
            _uiView.transform.localScale = Vector3.Scale(MgCommonUtils.ScaleUnitToPoint(cam) * (Vector3.right + Vector3.up) + Vector3.forward, _uiView.transform.localScale);
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
            if (parentalGateReject != null) {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
            // Close is raised by Escape in the gate's Update, separately from reject.
            if (parentalGateClose != null) {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateCloseEvent += parentalGateClose;
            }
        }
        bool isCreated = _uiView != null;
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Vector3 positionUIView, Vector3 localScaleUIView) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }
        _uiView = Resources.Load<GameObject>(uri);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }
        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            _uiView.transform.position = positionUIView;
            _uiView.transform.localScale = localScaleUIView;
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
            if (parentalGateReject != null) {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
        }
        bool isCreated = _uiView != null;
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    public bool CreateUIView2(Action<MonoBehaviour> parentalGateSuccess, GameObject parentUIView = null, Action<MonoBehaviour> parentalGateReject = null) {
        if (AppState.instance.isShowParentalGate) {
            return false;
        }

        // Without a parent, this falls back to the camera-placed two-callback overload.
        if (parentUIView == null) {
            return CreateUIView(parentalGateSuccess, parentalGateReject);
        }

        _uiView = Resources.Load<GameObject>(uri);
        if (_uiView == null) {
            // Запасной промт
            _uiView = Resources.Load<GameObject>(safeUri);
        }
        if (_uiView != null) {
            _uiView = GameObject.Instantiate(_uiView);
            // After parenting, position is set to the world point (0,0,-1) and localScale to one
            // relative to the parent.
            _uiView.transform.parent = parentUIView.transform;
            _uiView.transform.position = Vector3.back;
            _uiView.transform.localScale = Vector3.one;
            _uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
            if (parentalGateReject != null) {
                _uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
            }
        }
        bool isCreated = _uiView != null;
        Messenger.Broadcast<bool>("mg_pgShowUIView", isCreated);
        return isCreated;
    }

    /// <summary>
    /// Returns false when no gate instance exists or it has been destroyed. Otherwise it asks the
    /// controller to reject, which does nothing if an ending is already underway, and still returns
    /// true.
    /// </summary>
    public bool CloseUIView() {
        if (_uiView == null) {
            return false;
        }
        BaseParentalGateController parentalGateCtrl = _uiView.GetComponent<BaseParentalGateController>();
        if (parentalGateCtrl == null) {
            return false;
        }

        parentalGateCtrl.RejectParentalGate();

        return true;
    }
}

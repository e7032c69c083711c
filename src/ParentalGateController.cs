/*
 * Touch-driven parental gate: a two-finger downward swipe longer than a screen-relative threshold
 * passes, and a recognized single tap rejects. Awake sets the ParentalGateView flag and starts
 * AsyncInit. One frame later, AsyncInit saves the multi-touch setting, forces it on, and registers
 * pan and tap recognizers with TouchKit. OnDestroy removes both recognizers and restores the saved
 * setting.
 */
using UnityEngine;
using System.Collections;

[DisallowMultipleComponent]
public class ParentalGateController : BaseParentalGateController {
    public Camera workCamera;
    public BoxCollider closeBtnBound;
    bool _isMoving;
    float _startPosY;
    int _magnitudeMoving;

    TKPanRecognizer _recognizer;
    TKTapRecognizer _recognizerTap;

    bool __multiTouchState;

    void Awake() {
        // The threshold is screen height / 30, clamped to 16..32 pixels: 480 gives 16, 720 gives
        // 24, and 1080 gives 36, which clamps to 32.
        _magnitudeMoving = Screen.height / 30;
        if (_magnitudeMoving < 16) {
            _magnitudeMoving = 16;
        } else if (_magnitudeMoving > 32) {
            _magnitudeMoving = 32;
        }

        AppState.instance.uiViewMode |= MageAppUIViewMode.ParentalGateView;
        if (workCamera == null) {
            workCamera = Camera.main;
        }
        if (closeBtnBound == null) {
            closeBtnBound = GetComponent<BoxCollider>();
        }
        StartCoroutine(AsyncInit());
    }

    IEnumerator AsyncInit() {
        yield return null;
        __multiTouchState = Input.multiTouchEnabled;
        Input.multiTouchEnabled = true;
        _recognizer = new TKPanRecognizer(0.5f);
        _recognizer.minimumNumberOfTouches = 2;
        _recognizer.gestureRecognizedEvent += r => {
            if (!_isMoving) {
                _isMoving = true;
                _startPosY = Input.mousePosition.y;
            }
        };
        _recognizer.gestureCompleteEvent += r => {
            if (_isDestroying) {
                return;
            }
            if (_isMoving) {
                _isMoving = false;
                // Unity screen y grows upward, so a positive difference is a downward move: start
                // 600 and end 570 with threshold 24 gives 30 > 24, which passes.
                if ((_startPosY - Input.mousePosition.y) > _magnitudeMoving) {
                    DoAction(true);
                }
            } else {
                _startPosY = 0;
            }
        };


        _recognizerTap = new TKTapRecognizer(0.7f, 6.0f);
        _recognizerTap.boundaryFrame = new TKRect(0, 0, Screen.width, Screen.height);
        _recognizerTap.gestureRecognizedEvent += r => {
            if (_isDestroying) {
                return;
            }
            Vector2 pos = r.touchLocation();
            // A tap on the close collider rejects. A tap elsewhere with other than one touch is
            // failed instead, and a single-touch tap elsewhere also rejects.
            if (closeBtnBound.bounds.IntersectRay(workCamera.ScreenPointToRay(new Vector3(pos.x, pos.y)))) {
                if (r.state == TKGestureRecognizerState.Recognized) {
                    DoAction(false);
                }
            } else if (Input.touchCount != 1) {
                // При нескольких касаниях жест не завершаем (режим мультитача)
                r.state = TKGestureRecognizerState.FailedOrEnded;
            } else {
                if (r.state == TKGestureRecognizerState.Recognized) {
                    DoAction(false);
                }
            }
        };

        // The global switch is turned off before adding, and only these two recognizers are
        // enabled individually; OnDestroy turns the switch back on.
        TouchKit.enabledGestureRecognizers(false);
        TouchKit.addGestureRecognizer(_recognizer);
        TouchKit.addGestureRecognizer(_recognizerTap);
        _recognizer.enabled = true;
        _recognizerTap.enabled = true;
    }

    void OnDestroy() {
        AppState.instance.uiViewMode &= ~MageAppUIViewMode.ParentalGateView;
        // The null checks cover destruction before AsyncInit has run.
        if (_recognizerTap != null) {
            TouchKit.removeGestureRecognizer(_recognizerTap);
            _recognizerTap = null;
        }
        if (_recognizer != null) {
            TouchKit.removeGestureRecognizer(_recognizer);
            _recognizer = null;
        }
        Input.multiTouchEnabled = __multiTouchState;
        TouchKit.enabledGestureRecognizers(true);
    }
}

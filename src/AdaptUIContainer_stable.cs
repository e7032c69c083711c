/*
 * Scales and vertically shifts this object in proportion to a camera's orthographic size. Awake
 * stores the original scale and position and subscribes to "mg_uiCamSizeToUIView". Start waits
 * until the end of the frame, then OnAdaptCam computes the base size and shift, OnAdaptScale
 * applies them, and _waitInit is cleared. After that, LateUpdate reapplies the scale whenever the
 * camera size drifts past sensitivityCamSize, and the message recomputes both steps.
 */
using UnityEngine;

public class AdaptUIContainer_stable:MonoBehaviour {

	[Header("Камера, к которой привязан scale & pos.")]public Camera workCamera;

	private Vector3 _sclOrig, _posOrig;
	private float _camSizePrev;
	private float _shiftY;

	public float baseUICamSize = 768f;
	public float sensitivityCamSize = 0.1f;
	[Tooltip("Если true то применяется алгоритм позиционирования контейнера: MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize;")]public bool shiftAtDeltaCamSize = true;
	[Tooltip("в приложении адаптивное изменение камеры для аспектов")] public bool adaptiveCamSize = true;
	[Tooltip("в приложении адаптивное изменение позиции камеры для аспектов")] public bool adaptiveShiftCamSize = true;
	private float _sclAdapt = 1f;

	private bool _waitInit = true;

	void OnAdaptCam() {
		if (workCamera == null) {
			workCamera = Camera.main;
		}

		baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);

		if (shiftAtDeltaCamSize) {
			// With adaptiveCamSize the shift comes from the computed base size, otherwise from the
			// camera's current orthographic size, in both cases minus
			// MgCommonUtils.baseOrtographicSizeToUI.
			_shiftY = adaptiveCamSize ? ((baseUICamSize) - MgCommonUtils.baseOrtographicSizeToUI) : (workCamera.orthographicSize - MgCommonUtils.baseOrtographicSizeToUI);
			if (adaptiveShiftCamSize) {
				// Adds the gap between the camera's world and local y.
				_shiftY += workCamera.transform.position.y - workCamera.transform.localPosition.y;
			}
		}
	}

	void OnAdaptScale() {

		if (workCamera == null) {
			OnAdaptCam();
		}

		// Recorded so that LateUpdate compares against the size last applied.
		_camSizePrev = workCamera.orthographicSize;
		// For example, an orthographic size of 960 over a base of 768 gives 1.25, so the object is
		// drawn 1.25 times its original scale.
		_sclAdapt = workCamera.orthographicSize/(baseUICamSize);
		transform.localScale = _sclAdapt*_sclOrig;
		if (shiftAtDeltaCamSize) {
			Vector3 posnew = _posOrig;
			posnew.y = _posOrig.y+_sclAdapt*_shiftY;
			transform.localPosition = posnew;
		}

		// Starts from the scale reset just above, so the wide-aspect factor never compounds; an
		// aspect of 2.0 multiplies the scale by about 1.117.
		if (workCamera.aspect > 1.79f) {
			transform.localScale = (workCamera.aspect/1.79f)*transform.localScale;
		}
	}

	void OnCameraSizeToUIView() {
		OnAdaptCam();
		// Before the first end-of-frame pass, only the camera values are refreshed.
		if (!_waitInit) {
			OnAdaptScale();
		}
	}


	void Awake() {
		_sclOrig = transform.localScale;
		_posOrig = transform.localPosition;
		Messenger.AddListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);

		if (workCamera == null) {
			workCamera = Camera.main;
		}
	}

	void _OnEndOfFrame() {
		OnAdaptCam();
		OnAdaptScale();
		_waitInit = false;
	}

	void Start() {
		StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(_OnEndOfFrame));
	}

	void LateUpdate() {
		if (_waitInit) {
			return;
		}

		if (Mathf.Abs(_camSizePrev-workCamera.orthographicSize) > sensitivityCamSize) {
			OnAdaptScale();
		}
	}


	void OnDestroy() {
		// Removes the listener only if the message table still holds the key.
		if (Messenger.eventTable.ContainsKey("mg_uiCamSizeToUIView")) {
			Messenger.RemoveListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
		}
	}

}

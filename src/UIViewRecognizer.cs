/*
 * Handles the Escape key. With no UI view open, it places exitView under an active UIContainer, or
 * otherwise broadcasts "Esc_Button_Home". With a view open, it closes that view by triggering its
 * CloseUIView button, except for cross-promotion and parental-gate views. After a close, key input
 * is ignored until the view object is gone or one second has passed. A close event for
 * ExitViewMode clears that mode from AppState.
 */
using UnityEngine;

public class UIViewRecognizer : MonoBehaviour
{
	public GameObject exitView;

	public MageAppUIViewMode ExitViewMode;

	private AppState _appState;

	public string cpUIViewName = "CPUIViewControl";

	/// <summary>
	/// True while waiting for a closed view to disappear; Update skips key handling during that
	/// wait.
	/// </summary>
	private bool _destroyingView;

	public string pgUIViewName = "parentalGateUIView_L(Clone)";

	private GameObject _obj;

	private OpenUIView _exitView;

	private float _timeClose;

	private void CloseView()
	{
		_destroyingView = false;
		// UIViewMode is a bit set, so each check isolates one flag.
		if ((_appState.UIViewMode & MageAppUIViewMode.CrossPromotionView) == MageAppUIViewMode.CrossPromotionView)
		{
			return;
		}
		if ((_appState.UIViewMode & MageAppUIViewMode.ParentalGateView) == MageAppUIViewMode.ParentalGateView)
		{
			return;
		}
		// The open view lies under the container where views open; its close button closes it, and the
		// wait below lasts until that view goes.
		_obj = GameObject.Find("UIContainer");
		if (_obj != null)
		{
			CloseUIView closeButton = _obj.GetComponentInChildren<CloseUIView>();
			if (closeButton == null)
			{
				return;
			}
			closeButton.Invoke("DoTouch", 0f);
			_obj = closeButton.UIView;
		}
		MgAudioHelper.Click();
		_destroyingView = true;
		_timeClose = Time.time;
	}

	private void OnBreakCloseUIView(MageAppUIViewMode mode)
	{
	}

	private void Awake()
	{
		Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", OnCloseUIView);
		_appState = GlobalSingletonBehaviour<AppState>.instance;
		_exitView = GetComponent<OpenUIView>();
	}

	private void Update()
	{
		if (_destroyingView)
		{
			// For example, with a close at t=10.0, an Update at t=11.1 ends the wait even if the
			// view still exists.
			if (_obj == null || Time.time - _timeClose > 1f)
			{
				_destroyingView = false;
				_obj = null;
			}
			return;
		}
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (GameObject.Find("exitForm(Clone)"))
			{
				return;
			}
			if (_appState.UIViewMode != 0)
			{
				// A close starts only when no button touch is in progress.
				if (ButtonWidget.countTouchInProcess <= 0)
				{
					CloseView();
				}
				return;
			}
			GameObject container = GameObject.Find("UIContainer");
			if (container != null && container.activeInHierarchy)
			{
				GameObject exitForm = Object.Instantiate(exitView);
				// After reparenting, position and scale are reset so the form sits at the
				// container origin at unit scale.
				exitForm.transform.parent = container.transform;
				exitForm.transform.localPosition = Vector3.zero;
				exitForm.transform.localScale = Vector3.one;
			}
			else
			{
				Messenger.Broadcast("Esc_Button_Home");
			}
		}
	}

	private void OnCloseUIView(MageAppUIViewMode mode)
	{
		if (mode != ExitViewMode)
		{
			return;
		}
		AppState appState = GlobalSingletonBehaviour<AppState>.instance;
		// Clears only the ExitViewMode bits; for example, flags A|B with ExitViewMode B leave A.
		appState.uiViewMode = appState.uiViewMode & ~ExitViewMode;
	}

	private void OnDestroy()
	{
		_appState = null;
		_exitView = null;
		_obj = null;
	}
}

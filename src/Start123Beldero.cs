/*
 * Runs a scenario-driven scene by trading integer flags with ScenarioPlayer.global_vars each frame
 * and acting on them: it fades out and reloads scene 2, shows or hides the UI container, and dims
 * or shows the tap object pairs. PlayerPrefs carry state across reloads. The "GetPers" counter
 * picks between NextScenario and StartStSc, and the stored "drawedPerses" value combines with the
 * scenario's "[endpers]" to decide how many pairs stay opaque. Messenger handlers added in Awake
 * and removed in OnDestroy connect purchases, restores and the info view. WaitToOnlock raises
 * countNumbers from 4 to 10.
 */
using Beldero.Utils;

using FullInspector;

using RENNOVIA.Services.CrossPromotion;

using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

public class Start123Beldero : BaseBehavior<FullInspector.FullSerializerSerializer> {

	/// <summary>
	/// Keys into ScenarioPlayer.global_vars that the scenario reads and writes; values are stored
	/// as strings and read back through GetValue.
	/// </summary>
	private const string VarNext = "[next]";
	private const string VarFade = "[fade]";
	private const string VarTimeFade = "[t_fade]";
	private const string VarIfNext = "[ifnext]";
	private const string VarUra = "[ura]";
	private const string VarTap = "[tap]";
	private const string VarLoadTex = "[endload]";
	private const string VarNumPersDraw = "[endpers]";
	/// <summary>
	/// Unlike the bracketed keys, this one is a PlayerPrefs key.
	/// </summary>
	private const string VarNumPersRealDraw = "drawedPerses";

	/// <summary>
	/// Static so the value survives SceneManager.LoadScene; Update republishes it as "[ifnext]"
	/// every frame it is not blocked by UI.
	/// </summary>
	private static int ifNext;
	/// <summary>
	/// When this is true and endoftap is still true, Update starts StartStSc once.
	/// </summary>
	public static bool TapBack;
	public static bool isFadeAll;

	[InspectorOrder(1)]
	[InspectorCategory("Game")]
	public GameObject GalleryHint;

	[InspectorOrder(1)]
	[InspectorCategory("Game")]
	public GameObject infoButton;

	[InspectorOrder(1)]
	[InspectorCategory("Game")]
	public GameObject screenshotButton;

	[InspectorCategory("Game")]
	public GhostObject[] tapObjects;

	[InspectorCategory("Game")]
	public GameObject[] Scenars;

	[InspectorCategory("Game")]
	public GameObject uiButtons;

	[InspectorCategory("Game")]
	public GameObject uiContainer;

	[InspectorCategory("Game")]
	public GameObject TranspObj;

	[InspectorCategory("Game")]
	public GameObject lockControll;

	[InspectorCategory("Promo")]
	public GameObject LeftPromo;

	[InspectorCategory("Promo")]
	public GameObject RightPromo;

	[InspectorCategory("Promo")]
	public GameObject rootContainer;

	[InspectorCategory("Promo")]
	public GameObject leftOnPromo;

	[InspectorCategory("Promo")]
	public GameObject rightOnPromo;

	[InspectorCategory("Promo")]
	public GameObject leftOffPromo;

	[InspectorCategory("Promo")]
	public GameObject rightOffPromo;

	[InspectorCategory("Promo")]
	public GameObject newPromo;

	[InspectorCategory("Game")]
	public float alphaFigure = 0.5f;

	[InspectorCategory("Game")]
	public float alphaPers = 0.65f;

	private int iconCount;
	private GameObject ScenROOT;
	private GameObject SCENARIO_UP;
	private int _numPers;
	/// <summary>
	/// GetPers limit before Update switches from NextScenario to StartStSc; it also caps where
	/// dimming starts in UpdatePersVisible.
	/// </summary>
	private int countNumbers = 4;
	private MageAppUILang _prevLang;
	private AudioController.Sound _inAppSound;

	private Coroutine promo;

	/// <summary>
	/// -1 means not yet loaded; Start loads it from "MyVarPref", and Update writes scenario changes
	/// back to that pref.
	/// </summary>
	private int ura = -1;

	/// <summary>
	/// Set to -1 once "[endload]" reaches 1, so that refresh runs only once per scene instance.
	/// </summary>
	private int _endLoad;

	/// <summary>
	/// Guards StartStSc so it is started at most once per scene instance.
	/// </summary>
	private bool endoftap = true;

	/// <summary>
	/// -1 until first computed; UpdatePersVisible makes indexes up to this value opaque.
	/// </summary>
	private int _numPersVisibility = -1;

	private AppState _appState;

	private string[] __products = new string[] { "numbers" };

	[Serializable]
	public class GhostObject {
		public GameObject pers;
		public GameObject figure;
	}

	/// <summary>
	/// Puts both promo slots in their off state.
	/// </summary>
	void CrossPromo(){
		Debug.Log ("CrossPromo()");
		string[] data = PlayerPrefs.GetString ("PromoPosition", "0,0").Split (',');

		rightOffPromo.SetActive (true);
		rightOnPromo.SetActive (false);
		leftOffPromo.SetActive (true);
		leftOnPromo.SetActive (false);
	}

	/// <summary>
	/// For each window with more than one child, keeps one child visible and rotates through them.
	/// It plays the clip forward, stops the current icon's sequence, hides that child and advances
	/// the index modulo the child count. Then it shows the next child, plays the clip backwards
	/// from its end and starts that icon's sequence. Components are cached lazily per index.
	/// </summary>
	IEnumerator PromoChanging(params GameObject[] windows){
		int[] idx = new int[windows.Length];
		int waitLength = windows.Length;

		Animation[] anims = new Animation[windows.Length];

		PromoIconCopy[][] icons = new PromoIconCopy[windows.Length][];

		for (int i = 0; i < windows.Length; i++) {
			icons [i] = new PromoIconCopy[windows [i].transform.childCount];
		}

		// A missing or zero pref falls back to 12 seconds.
		int secs = PlayerPrefs.GetInt ("TimeBetweenChangeCrossPromo");

		if (secs == 0) {
			secs = 12;
		}

		while (true) {

			for (int i = 0; i < windows.Length; i++) {
				if (windows [i].transform.childCount > 1) {
					// Integer division spreads the interval over all windows: 12 s with 2 windows
					// waits 6 s, and with 5 windows it waits 2 s.
					yield return new WaitForSeconds (secs / waitLength);

					if (anims [i] == null) {
						anims [i] = windows [i].transform.GetComponent<Animation> ();
					}

					anims [i] [anims [i].clip.name].speed = 1;
					anims [i].Play ();
					yield return new WaitForSeconds (anims [i] [anims [i].clip.name].length);

					if (icons [i][idx [i]] == null) {
						icons [i][idx [i]] = windows [i].transform.GetChild (idx [i]).transform.GetComponent<PromoIconCopy> ();
					}

					icons [i][idx[i]].animationController.StopAnimationSequence ();
				
					windows [i].transform.GetChild (idx [i]).gameObject.SetActive (false);

					idx [i] = (idx [i] + 1) % windows [i].transform.childCount;
		
					windows [i].transform.GetChild (idx [i]).gameObject.SetActive (true);

					anims [i] [anims [i].clip.name].speed = -1;
					anims [i] [anims [i].clip.name].time = anims [i] [anims [i].clip.name].length;
					anims [i].Play ();

					if (icons [i][idx[i]] == null) {
						icons [i][idx[i]] = windows [i].transform.GetChild (idx [i]).transform.GetComponent<PromoIconCopy> ();
					}

					icons [i][idx[i]].animationController.PlayAnimationSequence ();

					yield return new WaitForSeconds (anims [i] [anims [i].clip.name].length);
				}
			}

			// Yields a frame so that windows with one child or none do not make the loop spin
			// without yielding.
			yield return null;
		}
	}

	/// <summary>
	/// Reacts only to the InfoView being shown; the collider enabled here is disabled again in
	/// DoAfterCloseInfo.
	/// </summary>
	void DoInOpenInfo(MageAppUIViewMode mode, bool isShow) {
		if (mode != MageAppUIViewMode.InfoView) {
			return;
		}

		if (!isShow) {
			return;
		}

		_prevLang = GlobalSingletonBehaviour<AppState>.instance.currentLang;

		GetComponent<BoxCollider> ().enabled = true;
	}

	void DoAfterCloseInApp(bool value) {
		if (_inAppSound != null) {
			_inAppSound.Fade (0.5f, 0);
		}
	}

	void DoAfterCloseInfo(MageAppUIViewMode mode) {
		if (mode != MageAppUIViewMode.InfoView) {
			return;
		}
	
		MageAppUILang currentLang = _prevLang;
		MageAppUILang nextLang = GlobalSingletonBehaviour<AppState>.instance.currentLang;
	
		GetComponent<BoxCollider> ().enabled = false;
	}

	/// <summary>
	/// Returns 0 when the key is absent. Convert.ToInt32 throws on strings that are not whole
	/// numbers. Reading "[endpers]" also refreshes visibility using the larger of the pref and the
	/// scenario value. For example, pref 3 and scenario 2 give visibility 3.
	/// </summary>
	int GetValue(string NameVar) {
		if (ScenarioPlayer.global_vars.ContainsKey(NameVar)) {
			int value = Convert.ToInt32(ScenarioPlayer.global_vars[NameVar]);

			if (NameVar == VarNumPersDraw) {
				if (_numPersVisibility != value) {
					int realValue = PlayerPrefs.GetInt(VarNumPersRealDraw);
					if (realValue > value) {
						_numPersVisibility = realValue;
					} else {
						_numPersVisibility = value;
					}

					UpdatePersVisible(true);
				}
			}

			return value;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Whatever is stored here must parse back as an integer in GetValue, so a float with a
	/// fraction would make later reads of that key throw.
	/// </summary>
	void SetValue(string NameVar, int VarValue) {
		ScenarioPlayer.global_vars[NameVar] = Convert.ToString(VarValue);
	}

	void SetValue(string NameVar, float VarValue) {
		ScenarioPlayer.global_vars[NameVar] = Convert.ToString(VarValue);
	}

	void SetValue(string NameVar, string VarValue) {
		ScenarioPlayer.global_vars[NameVar] = Convert.ToString(VarValue);
	}

	/// <summary>
	/// Bumps GetPers and destroys the ScenROOT child that matches a Scenars name. If several match,
	/// the last one wins and its index is kept. After a 1 s fade it reloads scene 2. With
	/// countNumbers 4, index 2 gives ifNext 3, index 4 gives 0, and no match (-1) gives 0.
	/// </summary>
	IEnumerator NextScenario() {
		PlayerPrefs.SetInt ("GetPers", PlayerPrefs.GetInt("GetPers")+1); //Запоминаем какие герои мы встретили
		
		int num = -1;
		
		if(num < countNumbers)
			ifNext = num+1;
		else
			ifNext = 0;
		
		GameObject oldScen = null;
		foreach(Transform child in ScenROOT.transform) {
			for (int i = 0; i < Scenars.Length; i++) {
				if (child.name == Scenars[i].name) {
					num = i;
					oldScen = child.gameObject;
				}
			}
		}
		
		Destroy(oldScen);
		
		Fading.instance.BeginFade(1);
		yield return new WaitForSeconds(1f);

		SetValue(VarNext, 0);

		if(num < countNumbers)
			ifNext = num+1;
		else
			ifNext = 0;
		
		SceneManager.LoadScene(2);
	}

	/// <summary>
	/// Same teardown as NextScenario, but GetPers is left unchanged and ifNext and TapBack are
	/// reset, so scene 2 restarts from its first state.
	/// </summary>
	IEnumerator StartStSc() {
		ifNext = 0;
		
		yield return new WaitForSeconds(0.5f);
		
		GameObject oldScen = null;
		foreach(Transform child in ScenROOT.transform) {
			for (int i = 0; i < Scenars.Length; i++) {
				if (child.name == Scenars[i].name) {
					oldScen = child.gameObject;
				}
			}
		}
		
		Destroy(oldScen);

		TapBack = false;

		Fading.instance.BeginFade(1);
		yield return new WaitForSeconds(1f);
		
		ifNext = 0;

		SceneManager.LoadScene(2);
	}

	/// <summary>
	/// With false, every pair is made opaque. With true, indexes 0..min(visibility+1, count-1)
	/// become opaque, and then dimming runs from min(that, countNumbers) to the end. For count 6,
	/// visibility 1 and countNumbers 4, this paints 0..2 opaque and then dims 2..5, leaving only 0
	/// and 1 opaque. Visibility -1 dims every pair.
	/// </summary>
	void UpdatePersVisible(bool isGhost) {
		int count = tapObjects.Length;
		
		if (!isGhost) {
			for (int i = 0; i < count; i++) {
				SetTransparent(tapObjects[i].pers, 1);
				SetTransparent(tapObjects[i].figure, 1);
			}
			
			return;
		}
		
		int cutIndex = (_numPersVisibility < count-1 ? _numPersVisibility+1 : count-1);
		for (int i = 0; i <= cutIndex; i++) {
			SetTransparent(tapObjects[i].pers, 1);
			SetTransparent(tapObjects[i].figure, 1);
		}

		if (cutIndex > countNumbers) {
			cutIndex = countNumbers;
		}

		if (_numPersVisibility < count-1) {
			for (int i = cutIndex; i < count; i++) {
				SetTransparent(tapObjects[i].pers, alphaPers);
				SetTransparent(tapObjects[i].figure, alphaFigure);
			}
		}
	}

	/// <summary>
	/// A null target is ignored. Only materials with a _Color property change, and only their
	/// alpha. Reading renderer.material gives each renderer its own material instance.
	/// </summary>
	void SetTransparent(GameObject target, float alpha) {
		if (target == null) return;

		Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
		
		if (renderers != null) {
			foreach (Renderer renderer in renderers) {
				if (renderer.material != null) {
					if (renderer.material.HasProperty("_Color")) {
						Color col = renderer.material.color;
						col.a = alpha;
						renderer.material.color = col;
					}
				}
			}
		}
	}

	/// <summary>
	/// A "[arrow]" pref of 1 is handed to the scenario once and the pref is cleared. Every listener
	/// added here must be removed in OnDestroy. The delayed lock-button touch fires only when
	/// GetPers is exactly 4, and the collider is disabled only if lockControll is assigned.
	/// </summary>
	protected override void Awake() {
		if (PlayerPrefs.GetInt("[arrow]") == 1) {
			SetValue("[arrow]", PlayerPrefs.GetInt("[arrow]"));
			PlayerPrefs.SetInt("[arrow]", 0);
		}

		_appState = GlobalSingletonBehaviour<AppState>.instance;
		_appState.uiViewMode = MageAppUIViewMode.Normal;
		_appState.lockWidgets = false;

		ButtonWidget.ResetTouchInProcess();

		if (uiButtons == null) {
			uiButtons = GameObject.Find("UIButtons");
		}

		if (uiContainer == null) {
			uiContainer = GameObject.Find("UIContainer");
		}


		ScenROOT = GameObject.Find("ScenROOT");
		SCENARIO_UP = GameObject.Find("SCENARIO_UP");

		Messenger.AddListener<string>("ClickPers", GetPers);

		Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
		
		Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", DoAfterCloseInfo);
		Messenger.AddListener<MageAppUIViewMode, bool>("MageAppUIViewEvent.ShowUIView", DoInOpenInfo);
		Messenger.AddListener<bool>("mg_iapCloseUIView", DoAfterCloseInApp);
		
		Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);

		if (InAppProducts.instance.GetUnlock(__products[0])) {
			GetOnLock();
		}

		_endLoad = 0;
		if (lockControll) {
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.2f, () => {
				if (PlayerPrefs.GetInt("GetPers", 0) == 4) {
					IAPUILockButton lockButton = null;
					if (lockControll) {
						lockButton = lockControll.GetComponent<IAPUILockButton>();
					}
					if (lockButton) {
						lockButton.DependencyDoTouch();
					}
				}

				GetComponent<BoxCollider> ().enabled = false;
			}));
		}
		CrossPromo ();
	}



	/// <summary>
	/// Deleting the counter makes GetPers restart from zero in each session.
	/// </summary>
	void OnApplicationQuit () {
		if(PlayerPrefs.HasKey("GetPers"))
			PlayerPrefs.DeleteKey("GetPers");
	}


	void GetOnLock() {
		StartCoroutine(WaitToOnlock());
	}

	/// <summary>
	/// The 0.4 s delay is shorter than the 1.1 s reload in OnActionComplete, so the unlock runs
	/// before this object is destroyed. It applies only when the lock object is missing or has no
	/// children.
	/// </summary>
	IEnumerator WaitToOnlock() {
		yield return new WaitForSeconds(0.4f);

		if (lockControll == null || (lockControll && lockControll.transform.childCount == 0)) {
			SetValue("[max]", 10);
			SetValue("[isblockpers]", 0);
			countNumbers = 10;
			UpdatePersVisible(true);
		}
	}

	/// <summary>
	/// Any successful restore triggers the unlock, whatever the product id.
	/// </summary>
	void OnIdleRestored(bool checkProductId, string a_productId, bool didSucceed, string error) {
		if (!didSucceed) {
			return;
		}

		GetOnLock();
	}

	/// <summary>
	/// Every successful action fades out, closes the IAP UI and, after 1.1 s, clears promo icons
	/// and reloads the active scene. Only Restore and Purchase also unlock.
	/// </summary>
	void OnActionComplete(IAPAction command, string a_productId, bool didSucceed, string error) {
		if (!didSucceed) {
			return;
		}

		if (command == IAPAction.Restore || command == IAPAction.Purchase) {
			GetOnLock();
		}

		Fading.instance.BeginFade(1);

		Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, string.Empty);

		StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.1f, () => {
			GlobalSingletonBehaviour<RENNOVIA.Services.CrossPromotion.CrossManager>.instance.RemoveAllActiveIcons();
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}));
	}

	/// <summary>
	/// After 0.65 s it computes visibility as the larger of the pref and "[endpers]". It also
	/// publishes "[tap]" as 0 and "[max]" as the current countNumbers.
	/// </summary>
	void Start() {
		Input.multiTouchEnabled = true;

		if (MonoBehaviourSingleton<AudioBundle>.Instance == null) {
			Debug.Log("Create AudioBundle");
		}

		Application.targetFrameRate = 60;

		StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.65f, () => {
			InputMT.switchingCondition = InputMT.SwitchingCondition.Always;

			int realValue = PlayerPrefs.GetInt(VarNumPersRealDraw);
			int value = GetValue(VarNumPersDraw);
			
			if (realValue > value) {
				_numPersVisibility = realValue;
			} else {
				_numPersVisibility = value;
			}

			UpdatePersVisible(true);
			
			Input.multiTouchEnabled = true;
		}));

		if (ura == -1) {
			ura = PlayerPrefs.GetInt("MyVarPref");
			SetValue(VarUra, ura);
		}
		
		SetValue(VarTap, 0);

		SetValue("[max]", countNumbers);
	}
	
	/// <summary>
	/// While a UI view is shown or a touch is in progress, SCENARIO_UP is hidden and nothing else
	/// runs. On the first free frame it is reactivated and the frame ends, so flag handling resumes
	/// one frame later.
	/// </summary>
	void Update () {
		if (LockSceneFromUI()) {
			SCENARIO_UP.SetActive(false);

			return;
		} else {
			if (!SCENARIO_UP.activeSelf) {
				SCENARIO_UP.SetActive(true);

				return;
			}
		}

		SetValue(VarTimeFade, 1);
		SetValue(VarIfNext, ifNext);
		
		if (ura != GetValue(VarUra)) {
			ura = GetValue(VarUra);
			PlayerPrefs.SetInt("MyVarPref", ura);
		}
		
		if(GetValue(VarNext) == 1) {
			SetValue(VarNext, 0);

			// When "CanRate" is nonzero the frame ends here with "[next]" already cleared, so the
			// request is dropped rather than retried.
			if (PlayerPrefs.GetInt("GetPers") < countNumbers) {
				if (PlayerPrefs.GetInt("CanRate", 0) != 0) {
					return;
				}
				
				StartCoroutine(NextScenario());
			} else {
				endoftap = false;
				
				StartCoroutine(StartStSc());
			}
		}
		
		if (TapBack && endoftap) {
			endoftap = false;
			
			StartCoroutine(StartStSc());
		}
		
		// A nonzero fade request is forwarded once and then cleared.
		if (GetValue(VarFade) != 0) {
			ScreenFader.dir = GetValue(VarFade);
			SetValue(VarFade,0);
		}
		
		UpdateUIMode();
		
		if (_endLoad != -1) {
			_endLoad = GetValue(VarLoadTex);
			if (_endLoad == 1) {
				_endLoad = -1;
				
				int realValue = PlayerPrefs.GetInt(VarNumPersRealDraw);
				int value = GetValue(VarNumPersDraw);
				
				if (realValue > value) {
					_numPersVisibility = realValue;
				} else {
					_numPersVisibility = value;
				}
				
				UpdatePersVisible(true);
				
				SetValue(VarLoadTex, 0);
			}
		}
	}

	void LateUpdate() {
		UpdateUIMode();
	}

	/// <summary>
	/// Called from both Update and LateUpdate. While scenario content exists or "[tap]" is 1,
	/// widgets are locked. The container hides at once when ifNext &gt; 0; otherwise each call
	/// starts another 1.5 s delayed hide. Once the content is gone and SCENARIO_UP has children,
	/// ifNext below 1 shows the container and unlocks widgets.
	/// </summary>
	void UpdateUIMode() {
		int tap = GetValue(VarTap);
		if(ScenROOT.transform.childCount > 0 || tap == 1) {
			_appState.lockWidgets = true;
			
			if(ifNext > 0 || ifNext > countNumbers) {
				uiContainer.SetActive(false);
			} else {
				StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.5f, () => {
					uiContainer.SetActive(false);
				}));
			}

			_appState.uiViewMode = MageAppUIViewMode.Normal;

		} else if (SCENARIO_UP.transform.childCount > 0) {
			if(ifNext < 1 || ifNext > countNumbers) {
				uiContainer.SetActive(true);
				_appState.lockWidgets = false;
			}
		}
	}

	/// <summary>
	/// Removes the six handlers Awake added, checking each key first, so a reloaded scene leaves no
	/// handlers bound to this destroyed object.
	/// </summary>
	void OnDestroy() {
		if (Messenger.eventTable.ContainsKey("ClickPers")) {
			Messenger.RemoveListener<string>("ClickPers", GetPers);
		}

		if (Messenger.eventTable.ContainsKey("mg_iapActionComplete")) {
			Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
		}

		if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.AfterCloseUIView")) {
			Messenger.RemoveListener<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", DoAfterCloseInfo);
		}

		if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored")) {
			Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
		}

		if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.ShowUIView")) {
			Messenger.RemoveListener<MageAppUIViewMode, bool>("MageAppUIViewEvent.ShowUIView", DoInOpenInfo);
		}

		if (Messenger.eventTable.ContainsKey("mg_iapCloseUIView")) {
			Messenger.RemoveListener<bool>("mg_iapCloseUIView", DoAfterCloseInApp);
		}
	}

	/// <summary>
	/// True while any UI view is open or any button touch is still in progress.
	/// </summary>
	private bool LockSceneFromUI() {
		return _appState.isShowUIView || ButtonWidget.countTouchInProcess > 0;
	}

	/// <summary>
	/// Handles "ClickPers". It overwrites GetPers with the parsed number rather than incrementing
	/// it, and removes promo icons after 2 s. A non-numeric string throws before the pref is
	/// written.
	/// </summary>
	private void GetPers(string numPers) {
		if(promo != null)
			StopCoroutine (promo);

		AudioBundle.Instance.UpdateBundle ();
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(2f, () => {
			GlobalSingletonBehaviour<CrossManager>.instance.RemoveAllActiveIcons();
		}));

		_numPers = Convert.ToInt32(numPers);
		
		PlayerPrefs.SetInt("GetPers", _numPers);
	}
}

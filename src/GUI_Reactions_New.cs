/*
 * Runs the drawing screen's GUI. Start walks the SpriteGUIController hierarchy and sorts widgets
 * by the suffix after ':' in their names: colour pencils, the random selector, the
 * prev/next/number arrows and the camera buttons. Each Update then enables or locks the arrows and
 * resolves a left click into a command taken from the clicked widget's name. Colour commands go
 * through SelectColor and ParseColor, which set the marker colour or eraser on
 * ContourAnalyzisSettings and play sounds, voice clips and analytics events. Home and arrow
 * actions pass through HomeButton/ButtonArrow to HomeNow/ArrowNow, which write PlayerPrefs and
 * ScenarioPlayer globals and use __unlock flags to ignore repeat taps during their delays.
 * Messenger listeners added in Awake are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using TMPro;
using Beldero;
using Beldero.Utils;
using GameCore;

[MonoBehaviourSingleton(false, false, false, OnlyActive = true, AutoCreate = false)]
public class GUI_Reactions_New : MonoBehaviourSingleton<GUI_Reactions_New>
{
    /// <summary>
    /// Scenario global read through GetValue and also used as a PlayerPrefs key; several branches
    /// compare it with 10. The "drawedPerses" pref keeps the largest value it has reached (see
    /// AfterClearGallery).
    /// </summary>
    private const string VarNumPersDraw = "[endpers]";
    private const string VarNumPersRealDraw = "drawedPerses";

    /// <summary>
    /// Indexed 1-based by GetPers; the chosen entry prefixes every "Pressed Pencil" analytics key.
    /// </summary>
    string[] namePerses = { "Sun", "Lyagushka", "Ulitka", "Babochka", "Myshka", "Grib", "Ptichka", "Pchela", "Cvetok", "Ladybag" };

    /// <summary>
    /// Minimum seconds between accepted prev/next/number clicks; all three share the single
    /// timestamp ArrowRefractoryTime_Next.
    /// </summary>
    public float ArrowRefractoryTime;
    private float ArrowRefractoryTime_Next;
    public bool HideCheatButton;
    private SpriteGUIWidget screenshot_widget;
    /// <summary>
    /// The camera widget's collision mode as found in Start, restored by SetScreenshotActive after
    /// it has been set to None.
    /// </summary>
    private SpriteGUIWidget.CollisionModes screenshot_collision;
    private GameObject screenshot_widget_off;

    /// <summary>
    /// Scale target for the selected pencil; ColorSizeRate sets the per-second lerp speed. At 60
    /// fps t = 12 × 0.0167 ≈ 0.2, so each frame closes about 20% of the remaining gap.
    /// </summary>
    public float ColorSizeSelected = 1.3f;
    public float ColorSizeRate = 12f;
    /// <summary>
    /// Sorted by name in Start; a pencil's index + 1 gives its depth in UpdateColorWobblesZOrder.
    /// </summary>
    List<WidgetWobbleReaction> color_wobbles = new List<WidgetWobbleReaction>();
    /// <summary>
    /// Either the hidden colour children of the random widget, or the ordinary pencils when it has
    /// none (use_wobbles_as_random_colors).
    /// </summary>
    List<GameObject> random_colors = new List<GameObject>();

    public AudioClip Sound_Home;
    public AudioClip Sound_Photo;
    public AudioClip Sound_Replay;
    public AudioClip Sound_PrevNext;
    public AudioClip Sound_RandomColor;
    public AudioClip Sound_Color;
    public AudioClip Sound_Eraser;

    Screenshotter screenshotter;
    SceneFader scene_fader;

    WidgetWobbleReaction color_wobble_active;
    /// <summary>
    /// Reselected when a pending random-colour request fires in Update.
    /// </summary>
    WidgetWobbleReaction last_selected_noneraser;
    public ParticleSystem random_emitter;
    WidgetSwirlReaction random_color_swirl;
    bool use_wobbles_as_random_colors;
    /// <summary>
    /// Rendered-frame number after which a requested random pick runs; -1 means nothing is pending.
    /// </summary>
    int trigger_random_color_allowed = -1;

    //arrow
    WidgetWobbleReaction WobblePrev;
    WidgetWobbleReaction WobbleNext;
    WidgetWobbleReaction WobbleNumber;

    GameObject ArrowPrev;
    GameObject ArrowPrevOff;
    GameObject ArrowNext;
    GameObject ArrowNextOff;
    GameObject ArrowNumber;
    GameObject ArrowNumberOff;
    /// <summary>
    /// Set by the ClickPers message; while it is null or empty, SelectColor sends no analytics.
    /// </summary>
    string drawingPers;


    /// <summary>
    /// numPers is a 1-based index as text, so "1" maps to the first entry and "10" to the last; it
    /// expects a value from 1 to 10.
    /// </summary>
    private void GetPers(string numPers)
    {
        drawingPers = namePerses[Convert.ToInt32(numPers)-1];
    }

    string lastSelectedButton;

    /// <summary>
    /// Changes nothing unless an "off" child exists; then the off sprite shows and the arrow's own
    /// renderer hides when state is false.
    /// </summary>
    void SetArrowState(GameObject arrow, GameObject arrow_off, bool state, bool force = false)
    {
        if (arrow_off != null)
        {
            arrow_off.SetActive(!state);
            arrow.GetComponent<Renderer>().enabled = state;
        }
    }

    public GameObject Rate_App_Menu;
    public GameObject guiElements_parent;
    public GameObject scenROOT;
    public GameObject numbersContainer;
    public bool isShowingRate = false;
    public GameObject guiCamera;
    public GameObject hand;
    public GameObject GUI;

    private void Start()
    {
        YAdsController.ShowFeedback();
        // Find returns null when no object has that name, and UnityEngine.Object's implicit bool
        // makes null compare equal to false, so the holder is created only once.
        if (GameObject.Find("AndroidCallUnity") == false)
        {
            var container = new GameObject();
            container.name = "AndroidCallUnity";
            container.AddComponent<YAdsController>();
        }

        var settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
        // The ":color=" test runs first, so a colour widget whose name ends in "random" becomes
        // both the swirl and an entry in color_wobbles.
        ObjectUtils.WalkHierarchy(SpriteGUIController.Instance.transform, child =>
        {
            var nm = child.name;
            if (nm.Contains(":color="))
            {
                // The random widget's own colour children are hidden until SelectRandomColor shows
                // one.
                if (nm.EndsWith("random"))
                {
                    random_color_swirl = child.GetComponent<WidgetSwirlReaction>();
                    foreach (Transform subchild in child)
                    {
                        if (subchild.name.Contains(":color="))
                        {
                            subchild.gameObject.SetActive(false);
                            random_colors.Add(subchild.gameObject);
                        }
                    }
                }

                var wobble = child.GetComponent<WidgetWobbleReaction>();
                if (wobble != null)
                {
                    color_wobbles.Add(wobble);
                }
            }
            else if (nm.EndsWith(":prev"))
            {
                ArrowPrev = child.gameObject;
                if (child.childCount != 0)
                    ArrowPrevOff = child.GetChild(0).gameObject;
                WobblePrev = ArrowPrev.GetComponent<WidgetWobbleReaction>();
            }
            else if (nm.EndsWith(":number"))
            {
                ArrowNumber = child.gameObject;
                if (child.childCount != 0)
                    ArrowNumberOff = child.GetChild(0).gameObject;
                WobbleNumber = ArrowNumber.GetComponent<WidgetWobbleReaction>();

            }
            else if (nm.EndsWith(":next"))
            {
                ArrowNext = child.gameObject;
                if (child.childCount != 0)
                    ArrowNextOff = child.GetChild(0).gameObject;
                WobbleNext = ArrowNext.GetComponent<WidgetWobbleReaction>();

            }
            else if (nm.EndsWith(":home"))
            {
                var wobble = child.GetComponent<WidgetWobbleReaction>();
            }
            else if (nm.EndsWith(":camera"))
            {
                // The first child, when present, is the greyed-out version shown while screenshots
                // are disabled.
                screenshot_widget = child.GetComponent<SpriteGUIWidget>();
                screenshot_collision = screenshot_widget.CollisionMode;
                if (child.childCount > 0)
                {
                    screenshot_widget_off = child.GetChild(0).gameObject;
                    var wobble = child.GetComponent<WidgetWobbleReaction>();
                }
            }
            else if (nm.EndsWith(":camera2"))
            {
                var wobble = child.GetComponent<WidgetWobbleReaction>();
                // The auto-win button is destroyed when HideCheatButton is set.
                if (HideCheatButton)
                {
                    ObjectUtils.Dispose(child);
                }
            }
        });

        // After 0.5 s the saved IsVoice preference (default 1) is copied into the "[vol]" scenario
        // variable and Audio.VoiceVolume.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.5f, delegate
        {
            if (PlayerPrefs.GetInt("IsVoice", 1) == 1)
            {
                SetValue(_scnVoiceVolume, 1);
                Audio.VoiceVolume = 1;
            }
            else
            {
                SetValue(_scnVoiceVolume, 0);
                Audio.VoiceVolume = 0;
            }

        }));


        // Sorting by name keeps the depth order and the fallback random list the same on every
        // run; UpdateColorWobblesZOrder then gives pencil i a z of -(i+1).
        color_wobbles.Sort((wobble0, wobble1) => string.Compare(wobble0.name, wobble1.name));
        UpdateColorWobblesZOrder();

        // Without dedicated random children, every pencil except the eraser and random widgets
        // becomes a random candidate.
        if (random_colors.Count == 0)
        {
            use_wobbles_as_random_colors = true;
            foreach (var wobble in color_wobbles)
            {
                if (wobble.name.EndsWith("eraser") || wobble.name.EndsWith("random")) continue;
                random_colors.Add(wobble.gameObject);
            }
        }

        if (settings != null)
        {
            // Trace: SplitStr on ':' leaves "=255,255,255,0", and SplitStr on '=' leaves
            // "255,255,255,0", so the marker becomes white with alpha 0. This call also uses up
            // _roma_is_first_time, so it speaks no colour name.
            ParseColor(":=255,255,255,0", false);
            // Starts in random mode when a random selector exists; otherwise no pencil is active.
            if (random_color_swirl != null) SelectColor(random_color_swirl.GetComponent<WidgetWobbleReaction>());
        }

        //arrow
        SetArrowState(ArrowPrev, ArrowPrevOff, false, true);
        SetArrowState(ArrowNext, ArrowNextOff, false, true);
        SetArrowState(ArrowNumber, ArrowNumberOff, false, true);

        SetScreenshotActive(true);

		screenshotter = SceneObjects.FirstComponent<Screenshotter>(include_inactive: true, checkOnlyGameObj: true);
		scene_fader = SceneObjects.FirstComponent<SceneFader>(include_inactive: true, checkOnlyGameObj: true);
        // Scenario globals choose alternate animation names and the "[isx]" flag for 19:9 screens.
        if (MgCommonUtils.GetAspectRatio(Camera.main) == MageAppAspectRatio.Aspect19by9)
        {
            SetValue("[iphxanim]", "EndDrawX"); SetValue("[numberok]", "NumberOkX"); SetValue("[isx]", 1);
        }
        else
        {
            SetValue("[iphxanim]", "EndDraw"); SetValue("[numberok]", "NumberOk"); SetValue("[isx]", 0);
        }
    }

    /// <summary>
    /// Whatever is requested, the button stays disabled while Screenshotter.ScreenshotEncodingState
    /// is nonzero; Update turns it back on once the state returns to 0.
    /// </summary>
    void SetScreenshotActive(bool state)
    {
        if (screenshot_widget == null) return;

        state &= Screenshotter.ScreenshotEncodingState == 0;
        if (state)
        {
            screenshot_widget.CollisionMode = screenshot_collision;
            screenshot_widget.GetComponent<Renderer>().enabled = true;
            if (screenshot_widget_off != null) screenshot_widget_off.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            screenshot_widget.CollisionMode = SpriteGUIWidget.CollisionModes.None;
            screenshot_widget.GetComponent<Renderer>().enabled = false;
            if (screenshot_widget_off != null) screenshot_widget_off.GetComponent<Renderer>().enabled = true;
        }
    }

    GameObject _scenario_next, _drawCont, _mainScnObj, _uiContainer;
    bool _roma_is_first_time;
    const string _scnVoiceVolume = "[vol]";
    /// <summary>
    /// Looks up scene objects by name and subscribes to events; every subscription here is paired
    /// with a removal in OnDestroy. Clearing trigger_random_color means Update starts with no
    /// random-colour request pending.
    /// </summary>
    void Awake()
    {
        _roma_is_first_time = true;
        _scenario_next = GameObject.Find("SCENARIO_UP");
        _drawCont = GameObject.Find("DrawableHintAnimator");
        _mainScnObj = GameObject.Find("MainSceneObject");
        _uiContainer = GameObject.Find("UIContainer_New");
        Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", CloseRateUs);
        Messenger.AddListener("ma_raSuccess", HomeNow);
        Messenger.AddListener("Esc_Button_Home", HomeButton);
        Messenger.AddListener("DoClearMenu", AfterClearGallery);
        Messenger.AddListener<string>("ClickPers", GetPers);
        ScenarioStages.Stage_Draw.trigger_random_color = false;
        ScenarioStages.GuiReactionTriggerNext += TriggerButton_Next;

        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
    }
    bool _isCanPlayVoicePencil = true;
    /// <summary>
    /// Raised through ScenarioStages.GuiReactionTriggerNext. Clearing _isCanPlayVoicePencil keeps
    /// the next ParseColor from speaking a colour name.
    /// </summary>
    public void TriggerButton_Next()
    {
        if (GUI_Reactions_New.Instance != null)
        {
            _isCanPlayVoicePencil = false;
            GUI_Reactions_New.Instance.ArrowNext.GetComponent<WidgetWobbleReaction>().TriggerReaction();
            ScenarioUtils.PlaySound(Instance.Sound_PrevNext);
        }
    }
    void ScreenshotTaken(Texture2D image)
    {
        ScreenFader.dir = -1;
    }
    /// <summary>
    /// Keeps the larger of the stored pref and the current "[endpers]" value, then after 1 s
    /// returns the view mode to Normal and loads scene index 2.
    /// </summary>
    void AfterClearGallery()
    {
        Debug.Log("Clear");
        if (GetValue(VarNumPersDraw) > PlayerPrefs.GetInt(VarNumPersRealDraw) )
        {
            PlayerPrefs.SetInt(VarNumPersRealDraw, GetValue(VarNumPersDraw));
            PlayerPrefs.Save();
        }
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate
        {
            Debug.Log("VALUE: " + GetValue(VarNumPersDraw));
            GlobalSingletonBehaviour<AppState>.instance.uiViewMode = MageAppUIViewMode.Normal;
            SceneManager.LoadScene(2);
        }));
    }
    void HomeButton()
    {
        // With "[ura]" below 2 and the "[endpers]" pref at 10, the rate check is skipped entirely.
        if (GetValue(VarNum) < 2 && PlayerPrefs.GetInt(VarNumPersDraw) == 10)
        {
            HomeNow();
            return;
        }
        // While CheckRate returns false, this path always ends in HomeNow.
        if (CheckRate())
        {
            _whereRate = "Home";
            ShowRate();
        }
        else
        {
            HomeNow();
        }
    }
    const string VarNum = "[ura]";
    /// <summary>
    /// Mirrors HomeButton but ends in ArrowNow. _whereRate records the destination so a later
    /// HomeNow, for example from "ma_raSuccess", goes on to ArrowNow.
    /// </summary>
    public void ButtonArrow()
    {
        if (GetValue(VarNum) < 2 && PlayerPrefs.GetInt(VarNumPersDraw) == 10)
        {
            ArrowNow(); 
            return;
        }
        if (CheckRate())
        {
            _whereRate = "Arrow";
            ShowRate();
        }
        else
        {
            ArrowNow();
        }
    }
    public bool CheckRate()
    {
        return false;
    }

    /// <summary>
    /// A missing key reads as 0; values are stored as strings and converted here.
    /// </summary>
    int GetValue(string NameVar)
    {
        if (!ScenarioPlayer.global_vars.ContainsKey(NameVar))
            return 0;
        else
            return Convert.ToInt32(ScenarioPlayer.global_vars[NameVar]);
    }
    /// <summary>
    /// Writes the value as a string, replacing any earlier value.
    /// </summary>
    void SetValue(string NameVar, int VarValue)
    {
        ScenarioPlayer.global_vars.ContainsKey(NameVar);
        ScenarioPlayer.global_vars[NameVar] = Convert.ToString(VarValue);
    }

    void SetValue(string NameVar, string VarValue)
    {
        ScenarioPlayer.global_vars.ContainsKey(NameVar);
        ScenarioPlayer.global_vars[NameVar] = Convert.ToString(VarValue);
    }
    public void ShowRate()
    {
        Debug.Log("ShowRate");
    }

    /// <summary>
    /// Only the closing of the review view leads home; other view modes are ignored.
    /// </summary>
    void CloseRateUs(MageAppUIViewMode isRateAppClose)
    {
        if(isRateAppClose == MageAppUIViewMode.ReviewView)
        {
            HomeNow();
            return;
        }
    }

    string _whereRate;
    /// <summary>
    /// Redirects to ArrowNow when the last rate prompt came from the arrow; otherwise it clears
    /// "[arrow]" and goes home.
    /// </summary>
    void HomeNow()
    {
        Debug.Log("HomeNow");
        YAdsController.ShowFeedback();
        if (_whereRate == "Arrow")
        {
            ArrowNow();
            return;
        }
        PlayerPrefs.SetInt("[arrow]", 0);
        SetValue("[arrow]", 0);
        // __unlock_home blocks repeat taps during the 1 s delay and is set again just before scene
        // 2 loads.
        if (__unlock_home)
        {
            __unlock_home = false;
            isShowingRate = false;
            Start123Beldero.TapBack = true;
            ScenarioUtils.PlaySound(this.Sound_Home);
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate
            {
            PlayerPrefs.SetInt("CanRate", 0);
            ScenarioPlayer.SetBoolVar("[enddraw]", false, false);
            __unlock_home = true;
            _scenario_next.GetComponent<ScenarioPlayer>().enabled = true;
             SceneManager.LoadScene(2);
            }
));
        }
    }
    bool __unlock_home = true;

    bool __unlock_arrow = true;
    bool __unlock_mode = true;
    const string VarNext = "[next]";
    /// <summary>
    /// Sets the "[arrow]" pref and shows the interstitial unless the "[endpers]" pref is 10 and
    /// "MyVarPref" is not positive. It then activates SCENARIO_UP and sets "[next]" to 1.
    /// </summary>
    public void ArrowNow()
    {
        Debug.Log(":::::ArrowNow");
        if (PlayerPrefs.GetInt(VarNumPersDraw) != 10 || PlayerPrefs.GetInt("MyVarPref")>0)
        {
            PlayerPrefs.SetInt("[arrow]", 1);
            YAdsController.ShowInsert(1, "插屏_通关");
            Debug.Log("FINISH: arrowPref: " + PlayerPrefs.GetInt("[arrow]"));
        }
        _scenario_next.SetActive(true);
        PlayerPrefs.SetInt("CanRate", 0);
        SetValue(VarNext, 1);
        // Locks __unlock_mode for 2 s, which also blocks the dancing and drawing buttons.
        if (__unlock_home)
        {
            __unlock_mode = false;
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(2f, delegate
            {
                __unlock_mode = true;
            }));
            ScenarioUtils.PlaySound(this.Sound_Home);
            __unlock_arrow = true;
        }
    }

    void Update()
    {
        var settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
        // CanRate goes to 1 once "[enddraw]" is set; HomeNow and ArrowNow reset it to 0.
        if (ScenarioPlayer.GetBoolVar("[enddraw]") && PlayerPrefs.GetInt("CanRate", 0) == 0)
        {
            PlayerPrefs.SetInt("CanRate", 1); 
        }

        // Waits two rendered frames after a request. A request seen at frame 100 stores 102, so it
        // fires at frame 103, reselecting the last non-eraser pencil and restarting the swirl when
        // the random selector is active.
        if (trigger_random_color_allowed > 0 && Time.renderedFrameCount > trigger_random_color_allowed)
        {
            trigger_random_color_allowed = -1;
            SelectColor(last_selected_noneraser);
            if (random_color_swirl != null && random_selector_is_active) 
            {
                random_color_swirl.TriggerReaction();
            }
        }

        if (ScenarioStages.Stage_Draw.trigger_random_color)
        {
            trigger_random_color_allowed = Time.renderedFrameCount + 2;
            ScenarioStages.Stage_Draw.trigger_random_color = false;
        }
        // Turns the camera button back on once encoding ends, undoing the disable done in
        // SetScreenshotActive.
        if (this.screenshot_widget != null && this.screenshot_widget.CollisionMode == SpriteGUIWidget.CollisionModes.None && Screenshotter.ScreenshotEncodingState == 0)
        {
            SetScreenshotActive(true);
        }

        // The particle emitter plays only while the random swirl is reacting.
        if (random_emitter != null)
        {
            if (random_color_swirl.IsReacting && !random_emitter.isPlaying) random_emitter.Play();
            else if (!random_color_swirl.IsReacting && random_emitter.isPlaying) random_emitter.Stop();
        }

        //arrow
		bool stage_transitionary = ScenarioStages.Stage_Draw.IsTransitionaryState;
		bool stage_prevALlowed = ScenarioStages.Stage_Draw.PrevIsPossible;
		bool stage_nextALlowed = ScenarioStages.Stage_Draw.NextIsPossible;
		stage_prevALlowed = stage_prevALlowed && !stage_transitionary;
		stage_nextALlowed = stage_nextALlowed && !stage_transitionary;

		SetArrowState(this.ArrowPrev, this.ArrowPrevOff, state: stage_prevALlowed);
		SetArrowState(this.ArrowNext, this.ArrowNextOff, state: stage_nextALlowed);
		SetArrowState(this.ArrowNumber, this.ArrowNumberOff, state: stage_nextALlowed);
		if (WobblePrev != null) WobblePrev.Locked = !stage_prevALlowed;
		if (WobbleNext != null) WobbleNext.Locked = !stage_nextALlowed;
		if (WobbleNumber != null) WobbleNumber.Locked = !stage_nextALlowed;

        var mouse_em = MonoBehaviourSingleton<MouseEmulator>.Instance;
		var widget_under_mouse = SpriteGUIController.Instance.WidgetUnderMouse;
		// Trace for "btn:color=255,0,0": the first SplitStr gives "color=255,0,0", the second cuts
		// cmdString to "color". "x:next" has no '=' and stays "next". A name without ':' gives an
		// empty command that matches no case.
		if (widget_under_mouse != null && mouse_em.GetButtonDown(MouseButton.Left))
		{
			string name = widget_under_mouse.name;
			string cmdString = SplitStr(ref name, ":");
			SplitStr(ref cmdString, "=");
			var wobble = widget_under_mouse.GetComponent<WidgetWobbleReaction>();

			switch (cmdString)
			{
				case "home":
				{
					if (__unlock_home)
					{
						HomeButton();
					}
					break;
				}
				// The dancing and drawing buttons share a 2 s lockout through __unlock_mode.
				case "dancing":
				{
					if (!__unlock_mode)
					{
						break;
					}
					__unlock_mode = false;
					StartCoroutine(MgCoroutineHelper.WaitThenCallback(2f, delegate
					{
						__unlock_mode = true;
					}));
					ScenarioUtils.PlaySound(this.Sound_Replay);
						ChooseScript123.TapDancing = true;
					break;
				}
				case "drawing":
				{
					if (!__unlock_mode)
					{
						break;
					}
					__unlock_mode = false;
					StartCoroutine(MgCoroutineHelper.WaitThenCallback(2f, delegate
					{
						__unlock_mode = true;
					}));
					ScenarioUtils.PlaySound(this.Sound_Replay);
					ChooseScript123.TapDrawing = true;
					break;
				}
				case "camera":
                    {
                        Debug.LogError("游戏结束GUI_Reactions_New脚本");
                        ScreenshotManager.SaveScreenshot("TestScreenshot", "MyScreenshots");
                    }
                    break;
				case "arrow":
                    if (__unlock_arrow)
                    {
                        ButtonArrow();
                    }
                    break;
				//LIKE AUTO WIN
				case "camera2":
                    {
                        if (settings != null)
                        {
                            var contours = SceneObjects.Components<ContourDrawable>();
                            foreach (var draw in contours)
                            {
                                if (draw.enabled && draw.IsLiving) draw.AutoWin();
                            }
                            settings.ZoneFadeDuration = 0;
                            settings.DelayBeforeAccept = 0;
                        }
                        break;
                    }
				case "next":
				{ if (stage_nextALlowed && Time.time > this.ArrowRefractoryTime_Next)
				{
						_isCanPlayVoicePencil = false;
						ScenarioUtils.PlaySound(this.Sound_PrevNext);
						this.ArrowRefractoryTime_Next = Time.time + this.ArrowRefractoryTime;
						settings.ZoneFadeDuration = settings.ZoneFadeDurationArrow;
						ScenarioStages.Stage_Draw.NextSequence();
                    }
					break;
				}
				case "number":
                    // Works like "next" but leaves _isCanPlayVoicePencil as it is.
                    if (stage_nextALlowed && Time.time > this.ArrowRefractoryTime_Next)
                    {
                        ScenarioUtils.PlaySound(this.Sound_PrevNext);
                        this.ArrowRefractoryTime_Next = Time.time + this.ArrowRefractoryTime;
						settings.ZoneFadeDuration = settings.ZoneFadeDurationArrow;
						ScenarioStages.Stage_Draw.NextSequence();
                    }
                    break;
				case "prev":
				{
						if (stage_prevALlowed && Time.time > this.ArrowRefractoryTime_Next)
						{
						_isCanPlayVoicePencil = false;
						ScenarioUtils.PlaySound(this.Sound_PrevNext);
						this.ArrowRefractoryTime_Next = Time.time + this.ArrowRefractoryTime;
						settings.ZoneFadeDuration = settings.ZoneFadeDurationArrow;
						ScenarioStages.Stage_Draw.PrevSequence();
                    }
					break;
				}
				case "color":
                    if (settings != null)
                    {
                        SelectColor(wobble);
                    }
                    break;
            }
        }

        // Once the swirl's reaction has ended a random pencil is picked; while it is still
        // reacting the shown random colour is hidden.
        if (settings != null)
        {
            if (random_color_swirl != null)
            {
                if (random_color_swirl.ReactionEnded)
                {
                    SelectRandomColor();
                }
                else if (random_color_swirl.IsReacting)
                {
                    UnselectRandomColor();
                }
            }
            else
            {
                UnselectRandomColor();
            }

            // Capping deltaTime at maximumDeltaTime keeps a long frame from snapping sizes to
            // their targets.
            var deltaTimeMin = Mathf.Min(Time.deltaTime, Time.maximumDeltaTime);
            // In random mode, the randomly chosen pencil is enlarged as well as the selector. Until
            // a pencil is selected (Start selects none without a random selector) none is enlarged.
            var ix = random_color_id_active;
            if (color_wobble_active == null || color_wobble_active.name.EndsWith("random") == false)
            {
                ix = -1;
            }
            foreach (var wobble in color_wobbles)
            {
                const float max_size = 1;
                // A pencil grows if it is the active widget or, in random mode, the currently
                // chosen random candidate.
                var sz = wobble == color_wobble_active || (ix >= 0 && wobble.gameObject == random_colors[ix])
                    ? ColorSizeSelected : max_size;
                var t = Mathf.Clamp01(ColorSizeRate * deltaTimeMin);

                wobble.ExtraScale = Vector2.Lerp(wobble.ExtraScale, Vector2.one * sz, t);
            }
        }
    }

    /// <summary>
    /// True when the active pencil is the random swirl widget itself.
    /// </summary>
    bool random_selector_is_active
    {
        get
        {
            return color_wobble_active != null
                && color_wobble_active.gameObject == random_color_swirl.gameObject;
        }
    }

    bool random_color_visible = false;
    /// <summary>
    /// Marks candidates already picked in the current round; sized to random_colors on the first
    /// pick.
    /// </summary>
    bool[] random_color_used;
    /// <summary>
    /// Last pick, kept after unselecting so a new round does not begin with it;
    /// random_color_id_active is cleared on unselect.
    /// </summary>
    int random_color_id = -1;
    int random_color_id_active = -1;

    /// <summary>
    /// Hides the colour children only in child mode; in pencil mode the candidates are real buttons
    /// and stay visible.
    /// </summary>
    void UnselectRandomColor()
    {
        random_color_id_active = -1;
        if (random_color_id < 0) return;
        if (!random_color_visible) return;
        if (!use_wobbles_as_random_colors)
        {
            for (int i = 0; i < random_colors.Count; i++)
            {
                random_colors[i].SetActive(false);
            }
        }
        random_color_visible = false;
    }

    /// <summary>
    /// Picks an unused candidate evenly. With used = [T,F,T,F], count_free is 2, and Range(0,2)
    /// returns 0 (index 1) or 1 (index 3).
    /// </summary>
    void SelectRandomColor()
    {
        if (random_colors.Count == 0) return;
        if (!random_selector_is_active) return;

        UnselectRandomColor();
        var n = random_colors.Count;
        if (random_color_used == null) random_color_used = new bool[n];
        int count_used = 0;
        for (int i = 0; i < n; ++i) if (random_color_used[i]) ++count_used;
        // When every candidate has been used, the round resets but the previous pick stays marked
        // so it cannot come up twice in a row. With one candidate, count_free is 0, Range(0,0)
        // returns 0, and chosen stays 0.
        if (count_used == n)
        {
            for (int i = 0; i < n; ++i) random_color_used[i] = false;
            random_color_used[random_color_id] = true;
            count_used = 1;
        }
        var count_free = n - count_used;
        int chosen = 0, counter = UnityEngine.Random.Range(0, count_free);
        for (int i = 0; i < n; ++i)
        {
            if (random_color_used[i]) continue;
            if (counter == 0) { chosen = i; break; }
            --counter;
        }
        random_color_used[chosen] = true;
        random_colors[chosen].SetActive(true);
        random_color_visible = true;
        random_color_id = chosen;
        random_color_id_active = chosen;

        _isCanPlayVoicePencil = true;
        ParseColor(random_colors[chosen].name);
        // In pencil mode the chosen pencil is moved in front of all the others.
        if (use_wobbles_as_random_colors)
        {
            UpdateColorWobblesZOrder();
            SetColorWobbleZOrder(random_colors[chosen].transform, color_wobbles.Count + 1);
        }
        ScenarioUtils.PlaySound(this.Sound_RandomColor, 0.5f);
    }

    void SetColorWobbleZOrder(WidgetWobbleReaction color_wobble, int z)
    {
        SetColorWobbleZOrder(color_wobble.transform, z);
    }

    /// <summary>
    /// Stores -z as local z, so a larger z places the widget in front. The selected widget gets
    /// Count + 1, beyond every other index.
    /// </summary>
    void SetColorWobbleZOrder(Transform tfm, int z)
    {
        var pos = tfm.localPosition;
        pos.z = -z;
        tfm.localPosition = pos;
    }

    void UpdateColorWobblesZOrder()
    {
        for (int i = 0; i < color_wobbles.Count; i++)
        {
            SetColorWobbleZOrder(color_wobbles[i], i + 1);
        }
    }

    /// <summary>
    /// Brings the pencil to the front, makes it active, and applies its colour. Eraser selections
    /// are not remembered for random reselection, and selecting anything other than random hides
    /// the random pick.
    /// </summary>
    void SelectColor(WidgetWobbleReaction color_wobble)
    {
		if (color_wobble == null)
		{
			return;
		}

        UpdateColorWobblesZOrder();
        SetColorWobbleZOrder(color_wobble, color_wobbles.Count + 1);
        color_wobble_active = color_wobble;
        ParseColor(color_wobble.name);
        if (!color_wobble.name.EndsWith("eraser")) last_selected_noneraser = color_wobble;
        if (!color_wobble.name.EndsWith("random")) UnselectRandomColor();

        if (string.IsNullOrEmpty(drawingPers) )
        {
            return;
        }

        // Analytics fire only when the selected button changes.
        if (lastSelectedButton != null && color_wobble.name == lastSelectedButton)
        {
            return;
        }
        lastSelectedButton = color_wobble.name;

        if (color_wobble.name.EndsWith("eraser"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Eraser", 1 },
            });
            return;
        }
        if (color_wobble.name.EndsWith("random"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Random", 1 },
            });
            return;
        }
        isRandom = false;
        // Each name suffix is matched to the colour name used in its analytics key.
        if (color_wobble.name.EndsWith("166,92,41"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Brown", 1 },
            });
        }
        else if (color_wobble.name.EndsWith("255,50,170"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Pink", 1 },
            });
        }
        else if (color_wobble.name.EndsWith("255,0,0"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Red", 1 },
            });
        }
        else if (color_wobble.name.EndsWith("253,246,18"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Yellow", 1 },
            });
        }
        else if (color_wobble.name.EndsWith("0,230,0"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Green", 1 },
            });
        }
        else if (color_wobble.name.EndsWith("0,125,255"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Blue", 1 },
            });
        }
        else if (color_wobble.name.EndsWith("178,0,178"))
        {
            Analytics.CustomEvent("Pressed Pencil", new Dictionary<string, object>
            {
                { drawingPers+"_Purple", 1 },
            });
        }
    }
    int eraser_select_counter = 0;
    bool isRandom = true;
    /// <summary>
    /// Reads the text after '=' in the part of the name after ':': "eraser", "random", or "r,g,b"
    /// with an optional alpha. Trace "x:color=eraser" gives the command "eraser".
    /// </summary>
    void ParseColor(string name, bool play_sound = true)
    {
        var settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
        if (settings == null) return;

        string dataString = SplitStr(ref name, ":");
        string cmdString = SplitStr(ref dataString, "=");

        if (cmdString == "random" )
        {
            eraser_select_counter = 0;
            settings.MarkerIsEraser = false;
            return;
        }

        if (cmdString == "eraser")
        {
            eraser_select_counter++;

            settings.MarkerIsEraser = true;

            if (play_sound)
            {
                ScenarioUtils.PlaySound(this.Sound_Eraser);
            }
        }
        else
        {
            eraser_select_counter = 0;

            string[] components = cmdString.Split(new char[] { ',' });
            int r = int.Parse(components[0]);
            int g = int.Parse(components[1]);
            int b = int.Parse(components[2]);
            // With three components alpha defaults to 255. Each component is cast to byte, so the
            // values must be in 0..255.
            int a = components.Length <= 3 ? 255 : int.Parse(components[3]);

            settings.MarkerColor = new Color32((byte)r, (byte)g, (byte)b, (byte)a);
            settings.MarkerIsEraser = false;

            // A child of the main camera whose name contains "Audio" but none of the pencil,
            // colour or button words stops this colour's voice clip.
            var childs = Camera.main.gameObject.GetComponentsInChildren<Transform>();
            foreach (var child in childs)
            {
				if (child.gameObject.name.Contains("Audio") && !child.gameObject.name.Contains("pencil") && !child.gameObject.name.Contains("pensil") && !child.gameObject.name.Contains("BROWN") && !child.gameObject.name.Contains("PINK") && !child.gameObject.name.Contains("RED") && !child.gameObject.name.Contains("YELLOW") && !child.gameObject.name.Contains("GREEN") && !child.gameObject.name.Contains("BLUE") && !child.gameObject.name.Contains("VIOLET") && !child.gameObject.name.Contains("button"))
                {
					_isCanPlayVoicePencil = false;
                    break;
                }
            }

            // The first colour parsed after Awake, normally the one from Start, is never spoken.
            if (_roma_is_first_time)
                _roma_is_first_time = false;
            else
            {
                if (_isCanPlayVoicePencil)
                {
                    // 166|92|41
                    if (r == 166 && g == 92 && b == 41)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("BROWN");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }
                    // 255|50|170
                    if (r == 255 && g == 50 && b == 170)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("PINK");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }

                    // 255|0|0
                    if (r == 255 && g == 0 && b == 0)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("RED");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }
                    // 253|246|18
                    if (r == 253 && g == 246 && b == 18)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("YELLOW");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }
                    // 0|230|0
                    if (r == 0 && g == 230 && b == 0)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("GREEN");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }
                    // 0|125|255
                    if (r == 0 && g == 125 && b == 255)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("BLUE");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }
                    // 178|0|178
                    if (r == 178 && g == 0 && b == 178)
                    {
                        var clip = MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip("VIOLET");
                        Audio.PlaySound(clip, 1f, 1f, false, false, null, Audio.GroupName_Voice);
                    }


                }
            }
            // Restores the flag so the next selection can speak its colour.
            _isCanPlayVoicePencil = true;
            if (play_sound)
            {
                ScenarioUtils.PlaySound(this.Sound_Color);
            }
        }
    }

    /// <summary>
    /// Returns the text after the first sep and cuts ws down to the text before it. "a:b=c" with
    /// ":" returns "b=c" and leaves ws = "a"; when sep is absent it returns empty and leaves ws
    /// unchanged.
    /// </summary>
    string SplitStr(ref string ws, string sep)
    {
        int i = ws.IndexOf(sep);
        if (i < 0) return string.Empty;
        string str = ws.Substring(i + sep.Length);
        ws = ws.Substring(0, i);
        return str;
    }
    /// <summary>
    /// Listeners are removed only when Messenger still has an entry for that event; the
    /// ScenarioStages and ScreenshotManager events are unsubscribed directly.
    /// </summary>
    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.CloseUIView"))
        {
            Messenger.RemoveListener<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", CloseRateUs);
        }
        if (Messenger.eventTable.ContainsKey("ma_raSuccess"))
        {
            Messenger.RemoveListener("ma_raSuccess", HomeNow);
        }
        if (Messenger.eventTable.ContainsKey("Esc_Button_Home"))
        {
            Messenger.RemoveListener("Esc_Button_Home", HomeButton);
        }
        if (Messenger.eventTable.ContainsKey("DoClearMenu"))
        {
            Messenger.RemoveListener("DoClearMenu", AfterClearGallery);
        }
        ScenarioStages.GuiReactionTriggerNext -= TriggerButton_Next;
        if (Messenger.eventTable.ContainsKey("ClickPers"))
        {
            Messenger.RemoveListener<string>("ClickPers", GetPers);
        }
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
    }
}

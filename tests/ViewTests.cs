/*
 * Builds small scenes of buttons, views and screen-fitting components, then drives them with
 * simulated taps, two-finger swipes and key presses. Each helper holds its input for one frame or
 * more, then lets half a second of engine time pass so the app's reaction finishes before the next
 * assertion. The view tests share one pattern: a first tap on a button raises the parental gate,
 * and a downward two-finger swipe passes it while a second tap rejects it. Tests read the outcome
 * from the global app state's view mode, from objects found by name, from the log and from player
 * prefs.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Views opened and closed by buttons, behind the parental gate, on a 1024x768 screen (76.8 px a unit).</summary>
public class ViewTests
{
    /// <summary>
    /// Builds the touch scene and adds an empty "UIContainer" object, which the views and the exit
    /// form are put under.
    /// </summary>
    internal static void Scene()
    {
        TouchTests.Scene();
        new GameObject("UIContainer");
    }

    static Vector2 At(float x, float y) { return TouchTests.At(x, y); }

    /// <summary>
    /// A single-finger tap: down for one frame, then released, then half a second for the app to
    /// react.
    /// </summary>
    internal static void Tap(Vector2 at)
    {
        Input.SetTouch(0, at);
        EngineLoop.Frame();
        Input.ReleaseTouch(0);
        EngineLoop.RunSeconds(0.5f);
    }

    /// <summary>Two fingers side by side moved together over ten frames, as a grown-up swipes; the mouse follows them.</summary>
    internal static void Swipe2(Vector2 from, Vector2 to)
    {
        // i runs from 0 to 10, so there are eleven frames: the first touches down exactly at from
        // and the last at to, with each step a tenth of the path.
        for (int i = 0; i <= 10; i++)
        {
            Vector2 at = Vector2.Lerp(from, to, i / 10f);
            Input.SetTouch(0, at);
            // The second finger stays 60 px to the right of the first, about 0.78 of a unit on
            // this screen.
            Input.SetTouch(1, at + new Vector2(60, 0));
            Input.SetMousePosition(at);
            EngineLoop.Frame();
        }
        Input.ReleaseTouch(0);
        Input.ReleaseTouch(1);
        EngineLoop.RunSeconds(0.5f);
    }

    /// <summary>
    /// Holds the key down for one frame, then releases it and waits half a second, just as Tap
    /// does.
    /// </summary>
    internal static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Frame();
        Input.SetKey(key, false);
        EngineLoop.RunSeconds(0.5f);
    }

    /// <summary>
    /// Makes a GameObject named after T at world point (x, y), with a BoxCollider and a T
    /// component.
    /// </summary>
    static GameObject Button<T>(float x, float y) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider>();
        go.AddComponent<T>();
        return go;
    }

    [Fact]
    public void GateRejectsATapAndRollsTheModeBackAndATwoFingerSwipeDownPassesIt()
    {
        Scene();
        var panel = new GameObject("Panel");
        // The panel starts inactive, so its activeSelf shows whether the button opened it.
        panel.SetActive(false);
        var button = Button<ActiveUIView>(3, -2).GetComponent<ActiveUIView>();
        button.UIView = panel;
        button.modeUIView = MageAppUIViewMode.SettingsView;
        // A tenth of a second lets the new components run their first frames before any input.
        EngineLoop.RunSeconds(0.1f);
        AppState state = AppState.instance;

        // The first tap does not open the panel. It raises the gate, whose back screen takes its
        // colour from the app settings.
        Tap(At(3, -2));
        Assert.True(state.isShowParentalGate);
        Assert.Equal(AppSettings.instance.effect.parentalGateBackScreen.color,
            GameObject.Find("ParentalGateUIView(Clone)/BackScreen").GetComponent<Renderer>().material.color);
        // The gate covers the button: the tap only rejects the gate.
        Tap(At(3, -2));
        // A rejected gate is destroyed, the panel stays shut and the mode goes back to Normal, not
        // to SettingsView.
        Assert.False(state.isShowParentalGate);
        Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
        Assert.False(panel.activeSelf);
        Assert.Equal(MageAppUIViewMode.Normal, state.uiViewMode);

        Tap(At(3, -2));
        Swipe2(At(-2, 2), At(-2, -2));
        Assert.False(state.isShowParentalGate);
        Assert.True(panel.activeSelf);
        Assert.Equal(MageAppUIViewMode.SettingsView, state.uiViewMode);
    }

    [Fact]
    public void InfoButtonOpensTheInfoViewBehindTheGateUnderUIContainerAndEscapeClosesIt()
    {
        Scene();
        GameObject container = GameObject.Find("UIContainer");
        // The recognizer is given the exit form prefab, which it shows when Escape is pressed and
        // no view is open.
        container.AddComponent<UIViewRecognizer>().exitView = Resources.Load<GameObject>("UI/exitForm");
        GameObject info = Button<InfoButton>(-5, 4);
        info.GetComponent<InfoButton>().infoSettings = new InfoButton.InfoButtonSettings();
        EngineLoop.RunSeconds(0.1f);
        AppState state = AppState.instance;

        Tap(At(-5, 4));
        Swipe2(At(-2, 2), At(-2, -2));
        // The extra half second gives the info view time to appear under the container before it
        // is looked up.
        EngineLoop.RunSeconds(0.5f);
        Transform view = container.transform.Find("InfoUIViewControl");
        Assert.NotNull(view);
        Assert.Equal(MageAppUIViewMode.InfoView, state.uiViewMode);

        Key(KeyCode.Escape);
        // The first Escape only closes the info view; the exit form must not appear yet.
        Assert.Null(GameObject.Find("InfoUIViewControl"));
        Assert.Equal(MageAppUIViewMode.Normal, state.uiViewMode);
        Assert.Null(GameObject.Find("exitForm(Clone)"));
        // Half a second after the view went, Escape acts again.
        Key(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("exitForm(Clone)"));
    }

    [Fact]
    public void EscapeWithNoViewOpensTheExitFormWhoseAnswersCloseItOrQuit()
    {
        Scene();
        GameObject container = GameObject.Find("UIContainer");
        container.AddComponent<UIViewRecognizer>().exitView = Resources.Load<GameObject>("UI/exitForm");
        EngineLoop.RunSeconds(0.1f);

        Key(KeyCode.Escape);
        GameObject form = GameObject.Find("exitForm(Clone)");
        // The exit form is parented to the container and puts the app in DummyView while it is
        // shown.
        Assert.Same(container.transform, form.transform.parent);
        Assert.Equal(MageAppUIViewMode.DummyView, AppState.instance.uiViewMode);
        // The answer at x = -1.5 closes the form. The one at x = 1.5, tapped below, logs
        // "YAdsController Exit".
        Tap(At(-1.5f, 0));
        Assert.Null(GameObject.Find("exitForm(Clone)"));
        Assert.Equal(MageAppUIViewMode.Normal, AppState.instance.uiViewMode);

        Key(KeyCode.Escape);
        Assert.Contains("YAdsController Exit", Engine.Output(() => Tap(At(1.5f, 0))));
    }

    [Fact]
    public void ClearMenuBehindTheGateDeletesTheSavedPaintingsAndBroadcastsDoClearMenu()
    {
        Scene();
        GameObject.Find("UIContainer").AddComponent<UIViewRecognizer>();
        // A saved painting is made under persistentDataPath/SavedTextures so its deletion can be
        // seen.
        string saved = Path.Combine(Application.persistentDataPath, "SavedTextures");
        Directory.CreateDirectory(saved);
        File.WriteAllText(Path.Combine(saved, "1.png"), "");
        // The count sits in an array so the lambda can change it, and the listener is kept in a
        // variable so the finally block can remove that same delegate.
        var cleared = new int[1];
        Callback listener = () => cleared[0]++;
        Messenger.AddListener("DoClearMenu", listener);
        var clear = Button<OpenClearMenu>(-3, 4).GetComponent<OpenClearMenu>();
        clear.uriUIView = "UI/ClearMenu";
        // The mode given here is what the app state must report while the clear menu is open.
        clear.modeUIView = MageAppUIViewMode.HelpView;
        EngineLoop.RunSeconds(0.1f);
        try
        {
            Tap(At(-3, 4));
            Swipe2(At(-2, 2), At(-2, -2));
            Assert.NotNull(GameObject.Find("UIContainer/ClearMenu(Clone)"));
            Assert.Equal(MageAppUIViewMode.HelpView, AppState.instance.uiViewMode);
            // Escape answers no.
            Key(KeyCode.Escape);
            Assert.True(Directory.Exists(saved));
            Assert.Null(GameObject.Find("ClearMenu(Clone)"));

            Tap(At(-3, 4));
            Swipe2(At(-2, 2), At(-2, -2));
            // After the gate, the answer at x = -1.5 deletes the whole directory and broadcasts
            // DoClearMenu exactly once.
            Tap(At(-1.5f, 0));
            Assert.False(Directory.Exists(saved));
            Assert.Equal(1, cleared[0]);
            Assert.Null(GameObject.Find("ClearMenu(Clone)"));
            Assert.Equal(MageAppUIViewMode.Normal, AppState.instance.uiViewMode);
        }
        finally { Messenger.RemoveListener("DoClearMenu", listener); }
    }

    [Fact]
    public void UrlButtonOpensItsUrlOnlyPastTheGateAndCountsTheOpening()
    {
        Scene();
        Button<DevPageButton>(3, -2);
        EngineLoop.RunSeconds(0.1f);

        // The tap at (-3, 0) lands beside the gate, rejecting it, so no URL opens and the counter
        // stays at 0.
        Tap(At(3, -2));
        Tap(At(-3, 0));
        Assert.Equal(0, PlayerPrefs.GetInt("rennovia_DevPageButton", 0));

        Tap(At(3, -2));
        // Passing the gate opens the developer page URL, which shows up in the log, and increments
        // the counter under "rennovia_DevPageButton" to 1.
        string log = Engine.Output(() => Swipe2(At(-2, 2), At(-2, -2)));
        Assert.Contains("Application.OpenURL: " + MgCommonUtils.GetAppsDevUri(), log);
        Assert.Equal(1, PlayerPrefs.GetInt("rennovia_DevPageButton", 0));
    }

    [Fact]
    public void ReviewPopupAsksTheStoreThenClosesASecondLater()
    {
        Scene();
        var popup = new GameObject("ReviewPopup");
        GameObject go = Button<MageReviewButton>(3, -2);
        // The button is a child of the popup, which the button also holds as its view, so closing
        // the view removes the button too.
        go.transform.parent = popup.transform;
        var review = go.GetComponent<MageReviewButton>();
        review.uiView = popup;
        // With the gate turned off, one tap acts at once.
        review.widgetSettings.parentalGate = false;
        EngineLoop.RunSeconds(0.1f);
        // The open popup alone sets the ReviewView mode; no tap is needed.
        Assert.Equal(MageAppUIViewMode.ReviewView, AppState.instance.uiViewMode);

        Assert.Contains("ReviewRequestProxy", Engine.Output(() => Tap(At(3, -2))));
        // Right after the request the popup is still there. It is gone only after a further
        // second, when the mode returns to Normal.
        Assert.NotNull(GameObject.Find("ReviewPopup"));
        EngineLoop.RunSeconds(1f);
        Assert.Null(GameObject.Find("ReviewPopup"));
        Assert.Equal(MageAppUIViewMode.Normal, AppState.instance.uiViewMode);
    }

    [Fact]
    public void DeviceLanguageChoosesTheLanguageObjectAndTheBannerFontSize()
    {
        Scene();
        // Chinese must be marked supported, or the device language would fall back to the default.
        AppSettings.instance.ui.supportedLang[MageAppUILang.zh] = true;
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        try
        {
            var title = new GameObject("Title");
            // The title stays inactive while its language objects are assigned, so the component
            // sees them all once it is activated.
            title.SetActive(false);
            var select = title.AddComponent<Select_Lang_GObj>();
            select.ruGO = new GameObject("ru");
            select.enGO = new GameObject("en");
            select.chGO = new GameObject("zh");
            title.SetActive(true);
            var banner = new GameObject("Banner");
            TextMeshPro text = banner.AddComponent<TextMeshPro>();
            text.enableAutoSizing = true;
            banner.AddComponent<BannerTextMeshProLangAdaptator>();
            EngineLoop.RunSeconds(0.1f);

            Assert.Equal(MageAppUILang.zh, AppState.instance.currentLang);
            Assert.True(select.chGO.activeSelf);
            Assert.False(select.enGO.activeSelf || select.ruGO.activeSelf);
            // For Chinese the banner's auto sizing is turned off and a fixed size of 669 is set.
            Assert.False(text.enableAutoSizing);
            Assert.Equal(669f, text.fontSize);
        }
        finally
        {
            // Both globals are restored even if an assertion fails, so later tests start in
            // English with Chinese unsupported.
            AppSettings.instance.ui.supportedLang[MageAppUILang.zh] = false;
            Application.systemLanguage = SystemLanguage.English;
        }
    }

    [Fact]
    public void UnsupportedDeviceLanguageFallsBackToTheDefault()
    {
        Scene();
        Application.systemLanguage = SystemLanguage.Japanese;
        try { Assert.Equal(AppSettings.instance.ui.defaultLang, AppState.instance.currentLang); }
        finally { Application.systemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void AnchorsAndPerAspectSetupsPlaceObjectsByTheScreensAspect()
    {
        Scene();
        var corner = new GameObject("Corner");
        corner.AddComponent<Renderer>();
        var anchor = corner.AddComponent<CustomAnchorWidget>();
        anchor.anchor = CustomAnchorWidget.AnchorType.TopRight;
        // 1024x768 is the 4:3 aspect, so the 4:3 entries are the ones applied.
        anchor.offset[MageAppAspectRatio.Aspect4by3] = new Vector3(-1, -1, 0);
        var placed = new GameObject("Placed");
        placed.AddComponent<TransformSetup>().dictionaryPosition[MageAppAspectRatio.Aspect4by3] = new Vector3(2, 1, 0);
        EngineLoop.RunSeconds(0.1f);

        Vector3 topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // The corner ends one unit left of and one unit below the screen's top-right world point,
        // checked to three decimals.
        Assert.Equal(topRight.x - 1, corner.transform.position.x, 3);
        Assert.Equal(topRight.y - 1, corner.transform.position.y, 3);
        Assert.Equal(new Vector3(2, 1, 0), placed.transform.localPosition);
    }

    [Fact]
    public void PerAspectSetupKeepsTheScaleOnAnAspectItDoesNotListAndStillTurnsTheObject()
    {
        Scene();
        // A camera 880 px wide: an aspect of 1.15, none of the listed ones.
        Camera.main.rect = new Rect(0, 0, 880f / 1024f, 1);
        var placed = new GameObject("Placed");
        placed.AddComponent<TransformSetup>().dictionaryRotation[MageAppAspectRatio.AspectOthers] = new Vector3(0, 0, 90);
        EngineLoop.RunSeconds(0.1f);
        // No scale is listed for this aspect, so the scale stays at one, while the rotation entry
        // for other aspects is still applied.
        Assert.Equal(Vector3.one, placed.transform.localScale);
        Assert.Equal(90f, placed.transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void ParticlesScaleWithTheCameraAndByAspectOnDenseScreens()
    {
        Scene();
        // 300 dpi makes the screen dense; the finally block puts back 160.
        Screen.dpi = 300;
        try
        {
            var sparks = new GameObject("Sparks");
            // The object is inactive while its resize parameters are set, so the component finds
            // them once it is activated.
            sparks.SetActive(false);
            sparks.AddComponent<ParticelResize>().resizeParam[MageAppAspectRatio.Aspect4by3] = new ParticelResize.ResizeParams { scaleSize = 2 };
            sparks.SetActive(true);
            var stars = new GameObject("Stars");
            new GameObject("Star").transform.parent = stars.transform;
            ParticleSystem star = stars.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
            stars.AddComponent<ScaleParticlesToCamera>();
            EngineLoop.RunSeconds(0.1f);

            Assert.Equal(0.2f, sparks.GetComponent<ParticleEmitter>().maxSize, 4);
            // The star's start size follows the camera: its orthographic size divided by 768, the
            // screen height in pixels.
            Assert.Equal(Camera.main.orthographicSize / 768f, star.startSize, 4);
        }
        finally { Screen.dpi = 160; }
    }
}

using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes Unity would load from the build, each built in code with just the objects and components
/// the game's code finds by name or reads from its fields.
/// </summary>
static class Scenes
{
    public const int Logo = 0;
    public const int Main = 2;

    public static void Register()
    {
        EngineLoop.RegisterScene(Logo, "Logo", BuildLogo);
        EngineLoop.RegisterScene(Main, "Main", BuildMain);
    }

    static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// <summary>The splash: LoadScene waits for the intro animation, then opens the main scene.</summary>
    static void BuildLogo()
    {
        MainCamera();
        var logo = new GameObject("Logo");
        var anim = logo.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "Intro", length = 2f };
        logo.AddComponent<LoadScene>();
    }

    /// <summary>Where the main scene's button is: screen point (742, 230) on the 1024x768 screen.</summary>
    public static readonly Vector3 ButtonPosition = new Vector3(3f, -2f, 0f);

    static void BuildMain()
    {
        MainCamera();
        AppState appState = AppState.instance;
        Debug.Log("Main scene: language " + appState.currentLangStr + ", view mode " + appState.uiViewMode);
        new GameObject("InputMT").AddComponent<InputMT>();

        var button = new GameObject("Button");
        button.transform.position = ButtonPosition;
        button.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        button.AddComponent<GenericButton>().Selected += (sender, e) => Debug.Log("Main scene: button tapped");
        BuildVoices();
        BuildStore();
        BuildScenario();
    }

    /// <summary>Where the lock on product "numbers" is (screen point (282, 230)) and the get-full-version button (512, 115).</summary>
    public static readonly Vector3 LockPosition = new Vector3(-3f, -2f, 0f);
    public static readonly Vector3 FullVersionButtonPosition = new Vector3(0f, -3.5f, 0f);

    /// <summary>
    /// The views' UIContainer, the lock on product "numbers" (the object Start123Beldero's lockControll holds),
    /// which opens the store window, the get-full-version button, and the full-version window's and the
    /// full-version switch's controllers.
    /// </summary>
    static void BuildStore()
    {
        new GameObject("UIContainer");
        new GameObject("GFVController").AddComponent<GFVController>();
        new GameObject("FVTSwitchAppController").AddComponent<FVTSwitchAppController>();
        var lockObject = new GameObject("Lock");
        lockObject.SetActive(false);
        lockObject.transform.position = LockPosition;
        lockObject.AddComponent<BoxCollider>();
        lockObject.AddComponent<IAPUILockButton>().productName = "numbers";
        lockObject.SetActive(true);
        var fullVersion = new GameObject("GetFullVersion");
        fullVersion.transform.position = FullVersionButtonPosition;
        fullVersion.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        fullVersion.AddComponent<GetFullVersionButton>();
    }

    /// <summary>Where the music and voice sliders are: screen points (128, 576) and (128, 480).</summary>
    public static readonly Vector3 MusicSliderPosition = new Vector3(-5f, 2.5f, 0f);
    public static readonly Vector3 VoiceSliderPosition = new Vector3(-5f, 1.25f, 0f);

    /// <summary>
    /// The voices of the device's language (AudioBundle), the load menu shown at the start until their
    /// download is over, the music switch and the music and voice sliders.
    /// </summary>
    static void BuildVoices()
    {
        new GameObject("AudioBundle").AddComponent<AudioBundle>();
        var container = new GameObject("UIContainer_New");
        GameObject menu = Object.Instantiate(Resources.Load<GameObject>("UI/LoadMenu"), container.transform);
        var init = new GameObject("LoadMenuInitialize").AddComponent<LoadMenuInitialize>();
        typeof(LoadMenuInitialize).GetField("LoadMenu", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(init, menu);
        new GameObject("buttonMusic").AddComponent<CustomAudioModeBtn>().uriAudioObject = "Audio/Music";
        Slider("MusicSlider", MusicSliderPosition, SoundBtnReaction.SoundMode.music);
        Slider("VoiceSlider", VoiceSliderPosition, SoundBtnReaction.SoundMode.voice);
        Debug.Log("Main scene: music " + (PlayerPrefs.GetInt("MusicTheme", 1) == 1 ? "on" : "off") + ", voice " + (PlayerPrefs.GetInt("IsVoice", 1) == 1 ? "on" : "off"));
    }

    static void Slider(string name, Vector3 position, SoundBtnReaction.SoundMode mode)
    {
        var slider = new GameObject(name);
        slider.transform.position = position;
        slider.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        var knob = new GameObject("Knob");
        knob.transform.parent = slider.transform;
        var reaction = slider.AddComponent<SoundBtnReaction>();
        reaction.mode = mode;
        reaction.button = knob;
    }

    /// <summary>SCENARIO_UP: a character's scenario player (here a short scenario, traced line by line).</summary>
    static void BuildScenario()
    {
        var sun = new GameObject("Sun");
        sun.AddComponent<Animation>().AddClip(new AnimationClip { name = "Jump", length = 0.6f }, "Jump");
        var player = new GameObject("SCENARIO_UP").AddComponent<ScenarioPlayer>();
        player.PrintTrace = true;
        player.scenario = Line("",
            Line("[name] := Sun"),
            Line("[jumps] := 1 + 1"),
            Line("anim Jump L=[jumps]", sun),
            Line("voice HELLO"),
            Line("LoadMenu N=1"),
            Line("voiceB SUN_01"),
            Line("wait 0.5"),
            Line("print [name] jumped [jumps] times"),
            Line("broadcast ClickPers 1"));
    }

    static ScenarioEntry Line(string text, params ScenarioEntry[] lines)
    {
        var entry = new ScenarioEntry { val_data = text };
        entry.subentries.AddRange(lines);
        return entry;
    }

    static ScenarioEntry Line(string text, Object obj)
    {
        return new ScenarioEntry { val_data = text, obj_data = obj };
    }
}

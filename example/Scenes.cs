using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Beldero.Utils;
using UnityEngine;

/// <summary>
/// The scenes Unity would load from the build, each built in code with just the objects and components
/// the game's code finds by name or reads from its fields.
/// </summary>
static class Scenes
{
    public const int Logo = 0;
    public const int Main = 2;
    public const int Banner = 1;

    public static void Register()
    {
        EngineLoop.RegisterScene(Logo, "Logo", BuildLogo);
        EngineLoop.RegisterScene(Main, "Main", BuildMain);
        EngineLoop.RegisterScene(Banner, "PushBanner", BuildBanner);
    }

    static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// The splash: LoadScene waits for the four-second intro animation, then opens the main scene; LogoTap
    /// hands over at a tap anywhere (accepted from two seconds on) through the SceneFader.
    /// </summary>
    static void BuildLogo()
    {
        MainCamera();
        var logo = new GameObject("Logo");
        var anim = logo.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "Intro", length = 4f };
        logo.AddComponent<LoadScene>();
        logo.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
        logo.AddComponent<LogoTap>().levelToLoad = Main;
        new GameObject("SceneFader").AddComponent<SceneFader>();
        new GameObject("RennoviaSomeAnalytics").AddComponent<RENNOVIA.Services.Analytics.RennoviaSomeAnalytics>();
        new GameObject("OneSignalPushController").AddComponent<ZalteRex.Services.Push.OneSignalPushController>();
    }

    static void BuildMain()
    {
        MainCamera();
        AppState appState = AppState.instance;
        Debug.Log("Main scene: language " + appState.currentLangStr + ", view mode " + appState.uiViewMode);
        new GameObject("InputMT").AddComponent<InputMT>();
        BuildVoices();
        BuildUI();
        BuildStore();
        BuildGame();
        Promo.Build();
    }

    /// <summary>Where the info and clear-menu buttons are: screen points (90, 691) and (243, 691).</summary>
    public static readonly Vector3 InfoButtonPosition = new Vector3(-5.5f, 4f, 0f), ClearButtonPosition = new Vector3(-3.5f, 4f, 0f);

    /// <summary>UIContainer, where views open: the info and clear-menu buttons, behind the parental gate; the back key's UIViewRecognizer.</summary>
    static void BuildUI()
    {
        var container = new GameObject("UIContainer");
        var info = new GameObject("InfoButton");
        info.transform.parent = container.transform;
        info.transform.position = InfoButtonPosition;
        info.AddComponent<BoxCollider>();
        info.AddComponent<InfoButton>().infoSettings = new InfoButton.InfoButtonSettings();
        var clear = new GameObject("ClearMenuButton");
        clear.transform.parent = container.transform;
        clear.transform.position = ClearButtonPosition;
        clear.AddComponent<BoxCollider>();
        OpenClearMenu clearMenu = clear.AddComponent<OpenClearMenu>();
        clearMenu.uriUIView = "UI/ClearMenu";
        clearMenu.modeUIView = MageAppUIViewMode.HelpView;
        container.AddComponent<UIViewRecognizer>().exitView = Resources.Load<GameObject>("UI/exitForm");
        BuildTitle();
    }

    /// <summary>The title in the UI's language: one object per language, Select_Lang_GObj shows the current one.</summary>
    static void BuildTitle()
    {
        var title = new GameObject("Title");
        var select = title.AddComponent<Select_Lang_GObj>();
        select.ruGO = new GameObject("Title_ru");
        select.enGO = new GameObject("Title_en");
        select.chGO = new GameObject("Title_zh");
        foreach (GameObject go in new[] { select.ruGO, select.enGO, select.chGO }) go.transform.parent = title.transform;
    }

    /// <summary>Where the lock on product "numbers" is (screen point (282, 230)) and the get-full-version button (512, 115).</summary>
    public static readonly Vector3 LockPosition = new Vector3(-3f, -2f, 0f);
    public static readonly Vector3 FullVersionButtonPosition = new Vector3(0f, -3.5f, 0f);

    /// <summary>
    /// The lock on product "numbers" (the object Start123Beldero's lockControll holds), which opens the store
    /// window under UIContainer, the get-full-version button, and the full-version window's and the full-version
    /// switch's controllers.
    /// </summary>
    static void BuildStore()
    {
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
    /// The voices of the device's language (AudioBundle, made once a run: it is kept across scene loads), the load
    /// menu shown at the start until their download is over, the music switch and the music and voice sliders.
    /// </summary>
    static void BuildVoices()
    {
        if (Object.FindObjectOfType<AudioBundle>() == null) new GameObject("AudioBundle").AddComponent<AudioBundle>();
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

    /// <summary>The characters: name, the voice they say first (a LoadMenu picture's clip), in a row at screen y 192.</summary>
    static readonly string[] Characters = { "Sun", "Frog", "Snail", "Butterfly", "Mouse" };
    static readonly string[] Voices = { "SUN_01", "FROG_01", "SNAIL_01", "BUTERRFLY_01", "MOUSE_01" };
    static Vector3 CharacterPosition(int i) { return new Vector3(-4f + 2f * i, -2.5f, 0f); }

    /// <summary>
    /// The game: the fades (Fading, ScreenFader), ScenROOT where a character's scenario plays, the drawing-or-dancing
    /// choice (ChooseScript123, with AnimDrawGUI_New in the drawing GUI), the characters (a sprite, a collider and two
    /// sections to colour each) and their scenarios (Scenars, kept under an inactive holder), SCENARIO_UP with the
    /// menu scenario that clones the tapped character's scenario under ScenROOT, the gallery hint, and Start123Beldero
    /// with the lock (lockControll) and the promo pictures.
    /// </summary>
    static void BuildGame()
    {
        new GameObject("Fading").AddComponent<Fading>();
        new GameObject("ScreenFader").AddComponent<ScreenFader>();
        var root = new GameObject("ScenROOT");
        BuildDrawing();
        new GameObject("ChooseScript123").AddComponent<ChooseScript123>();
        var holder = new GameObject("Scenars");
        holder.SetActive(false);
        var row = new GameObject("Characters");
        var characters = new GameObject[Characters.Length];
        var scenars = new GameObject[Characters.Length];
        for (int i = 0; i < Characters.Length; i++)
        {
            characters[i] = Blank(Characters[i], CharacterPosition(i), 1.5f);
            characters[i].transform.SetParent(row.transform, true);
            characters[i].AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
            var anim = characters[i].AddComponent<Animation>();
            anim.AddClip(new AnimationClip { name = "Hello", length = 0.5f }, "Hello");
            anim.AddClip(new AnimationClip { name = "Dance", length = 1f }, "Dance");
            foreach (string section in new[] { "Body", "Head" })
            {
                var zone = new GameObject(section);
                zone.transform.SetParent(characters[i].transform, false);
                zone.transform.localPosition = new Vector3(0f, section == "Body" ? -0.25f : 0.5f, 0f);
                zone.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                zone.AddComponent<ContourDrawable>().NextOnComplete = false;
            }
            scenars[i] = CharacterScenario(i, characters[i], holder.transform);
        }
        var menu = new GameObject("SCENARIO_UP").AddComponent<ScenarioPlayer>();
        menu.scenario = MenuScenario(characters, scenars, root);
        BuildGalleryHint(row);

        var game = new GameObject("Start123Beldero");
        game.transform.position = new Vector3(0f, 0f, -1f);
        game.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
        var start = game.AddComponent<Start123Beldero>();
        start.tapObjects = new Start123Beldero.GhostObject[characters.Length];
        for (int i = 0; i < characters.Length; i++)
            start.tapObjects[i] = new Start123Beldero.GhostObject { pers = characters[i] };
        start.Scenars = scenars;
        start.lockControll = GameObject.Find("Lock");
        start.leftOnPromo = new GameObject("LeftOnPromo");
        start.rightOnPromo = new GameObject("RightOnPromo");
        start.leftOffPromo = OffPromo("LeftOffPromo");
        start.rightOffPromo = OffPromo("RightOffPromo");
        game.AddComponent<RandomPlay>()._instPromo = new List<GameObject> { start.leftOffPromo, start.rightOffPromo };
        game.AddComponent<ShadeReport>().characters = characters;
    }

    /// <summary>An off-promo picture with its two animations, which RandomPlay picks from.</summary>
    static GameObject OffPromo(string name)
    {
        var anim = new GameObject(name).AddComponent<Animation>();
        anim.AddClip(new AnimationClip { name = "Wink", length = 0.5f }, "Wink");
        anim.AddClip(new AnimationClip { name = "Shake", length = 0.5f }, "Shake");
        return anim.gameObject;
    }

    /// <summary>Logs the characters' shade a second after the main scene loads: Start123Beldero fades those not yet reached.</summary>
    class ShadeReport : MonoBehaviour
    {
        public GameObject[] characters;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("Main scene: characters' alpha " + string.Join(", ", characters.Select(c => c.name + " " + c.GetComponent<Renderer>().material.color.a)));
        }
    }

    /// <summary>GalleryHint: its first child, the pointing hand (hidden until a wrong pick), over the next character to draw.</summary>
    static void BuildGalleryHint(GameObject row)
    {
        var hint = new GameObject("GalleryHint");
        var hand = new GameObject("Hand");
        hand.transform.SetParent(hint.transform, false);
        hand.AddComponent<Animation>().clip = new AnimationClip { name = "Point", length = 1f };
        hand.SetActive(false);
        typeof(GalleryHint).GetField("Start_SceneObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hint.AddComponent<GalleryHint>(), row);
    }

    /// <summary>A sprite of a blank white square, size units wide.</summary>
    static GameObject Blank(string name, Vector3 position, float size)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(BlankTexture(), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32f / size);
        return go;
    }

    static Texture2D BlankTexture()
    {
        var blank = new Texture2D(32, 32);
        for (int y = 0; y < 32; y++)
            for (int x = 0; x < 32; x++)
                blank.SetPixel(x, y, Color.white);
        return blank;
    }

    /// <summary>
    /// The menu: with [ifnext] set (the scene reloaded by "[next]") the next character's scenario starts at once;
    /// else each frame's tap on a character starts its scenario if it is within the cap ([max]) and no further than
    /// the next one to draw ([endpers]), or else broadcasts ClickWrongPers.
    /// </summary>
    static ScenarioEntry MenuScenario(GameObject[] characters, GameObject[] scenars, GameObject root)
    {
        var start = Line("nested");
        var touch = Line("touch");
        var loop = Line("nested -1", touch);
        for (int i = 0; i < characters.Length; i++)
        {
            ScenarioEntry play = Line("clone P children", scenars[i], Line("", root));
            if (i > 0)
                start.subentries.Add(Line("if [ifnext] == " + i, play, Line("broadcast ClickPers " + (i + 1) + " ^")));
            touch.subentries.Add(Line("var=pers" + i, characters[i]));
            loop.subentries.Add(Line("if [pers" + i + "] == 1",
                Line("[wrong] := 1"),
                Line("if [endpers] >= " + i,
                    Line("if [max] > " + i,
                        Line("[wrong] := 0"),
                        play,
                        Line("broadcast ClickPers " + (i + 1) + " ^"))),
                Line("if [wrong] == 1",
                    Line("print Menu: not yet " + Characters[i] + ", character " + (i + 1) + ": drawn [endpers], the game goes up to [max]"),
                    Line("broadcast ClickWrongPers"))));
        }
        return Line("", Line("wait 1.5"), start, loop);
    }

    /// <summary>
    /// A character's scenario: the voice (after the load menu, if the voice is still downloading), a hello, then the
    /// choice: dancing plays the dance, drawing has the child colour it.
    /// </summary>
    static GameObject CharacterScenario(int i, GameObject character, Transform holder)
    {
        GameObject body = character.transform.Find("Body").gameObject, head = character.transform.Find("Head").gameObject;
        var player = new GameObject(Characters[i] + "_Scenario").AddComponent<ScenarioPlayer>();
        player.transform.parent = holder;
        player.PrintTrace = true;
        player.scenario = Line("",
            Line("LoadMenu N=" + (i + 1)),
            Line("voiceB " + Voices[i]),
            Line("anim Hello", character),
            Line("[choose] := 1"),
            Line("wait 0.1"),
            Line("if [toplay] == 1",
                Line("anim Dance L=2", character),
                Line("print " + Characters[i] + " danced")),
            Line("if [toplay] == 0",
                Line("loadtex var=drawn", character),
                Line("focuson time=0.5 size=0.6", body),
                Line("draw 2 2", body),
                Line("focuson time=0.5 size=0.6", head),
                Line("draw 2 2", head),
                Line("enddraw " + (i + 1)),
                Line("focuson time=0.5", character),
                Line("print " + Characters[i] + " drawn: [endpers], kept painting loaded at start: [drawn]")));
        return player.gameObject;
    }

    /// <summary>
    /// The drawing: its settings, the camera flights (SuperCam2 on the main camera), the drawing GUI seen through
    /// its own camera (sprite widgets named as GUI_Reactions_New reads them; screen points in the README), with the
    /// drawing-or-dancing buttons under AnimDrawGUI_New, whose "Choose" clip ChooseScript123 plays.
    /// </summary>
    static void BuildDrawing()
    {
        Camera.main.gameObject.AddComponent<SuperCam2>();
        new GameObject("ContourAnalyzisSettings").AddComponent<ContourAnalyzisSettings>();

        var guiCamera = new GameObject("GUI Camera").AddComponent<Camera>();
        guiCamera.transform.position = new Vector3(100f, 0f, -10f);
        guiCamera.depth = 1f;
        // Drawn over the main camera without clearing it, so touches it misses reach the main scene.
        guiCamera.clearFlags = CameraClearFlags.Depth;
        var gui = new GameObject("DrawingGUI").AddComponent<SpriteGUIController>();
        gui.guiCamera = guiCamera;
        gui.transform.position = new Vector3(100f, 0f, 0f);
        Texture2D blank = BlankTexture();
        System.Func<string, float, float, GameObject> widget = (name, x, y) =>
        {
            var go = new GameObject(name);
            go.transform.SetParent(gui.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(blank, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32f);
            go.AddComponent<SpriteGUIWidget>();
            go.AddComponent<WidgetWobbleReaction>();
            return go;
        };
        string[] colours = { "255,0,0", "0,230,0", "0,125,255", "253,246,18", "eraser" };
        for (int i = 0; i < colours.Length; i++)
            widget("pencil" + i + ":color=" + colours[i], -4.5f + 1.5f * i, -4.3f);
        widget("pencil9:color=random", 3f, -4.3f).AddComponent<WidgetSwirlReaction>();
        widget("btn:arrow", 4.5f, -4.3f);
        foreach (var arrow in new[] { widget("btn:prev", -6f, 0f), widget("btn:next", 6f, 0f), widget("btn:number", 6f, -1.5f) })
            widget("off", 0f, 0f).transform.SetParent(arrow.transform, false);
        widget("btn:home", 4.5f, 4.3f);
        widget("off", 0f, 0f).transform.SetParent(widget("btn:camera", 6f, 4.3f).transform, false);
        widget("btn:camera2", -6f, -1.5f);
        var choose = new GameObject("AnimDrawGUI_New");
        choose.transform.SetParent(gui.transform, false);
        choose.AddComponent<Animation>().AddClip(new AnimationClip { name = "Choose", length = 0.5f }, "Choose");
        widget("btn:drawing", -1.5f, 1f).transform.SetParent(choose.transform, true);
        widget("btn:dancing", 1.5f, 1f).transform.SetParent(choose.transform, true);
        gui.gameObject.AddComponent<GUI_Reactions_New>();
    }

    static ScenarioEntry Line(string text, params ScenarioEntry[] lines)
    {
        var entry = new ScenarioEntry { val_data = text };
        entry.subentries.AddRange(lines);
        return entry;
    }

    static ScenarioEntry Line(string text, Object obj, params ScenarioEntry[] lines)
    {
        ScenarioEntry entry = Line(text, lines);
        entry.obj_data = obj;
        return entry;
    }

    /// <summary>
    /// The push banner: the downloaded picture on a quad, an open button below it at screen point (512, 140)
    /// (the pushed app's store page, behind the parental gate) and a close button at (966, 698). The camera
    /// shows 550 units above and below the centre, 0.7 px a unit.
    /// </summary>
    static void BuildBanner()
    {
        MainCamera().gameObject.AddComponent<MagePushAdaptiveSize>();
        new GameObject("InputMT").AddComponent<InputMT>();
        new GameObject("UIContainer");
        var banner = new GameObject("Banner");
        banner.AddComponent<Renderer>().material.name = "PushBanner";
        banner.AddComponent<MagePushGetTexure>();

        var open = new GameObject("OpenButton");
        open.transform.position = new Vector3(0f, -350f, 0f);
        open.AddComponent<BoxCollider>().size = new Vector3(400f, 120f, 1f);
        var close = new GameObject("CloseButton");
        close.transform.position = new Vector3(650f, 450f, 0f);
        close.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        close.AddComponent<MagePushCloseButton>().openButton = open.AddComponent<MagePushOpenButton>();
    }
}

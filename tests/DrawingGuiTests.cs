/*
 * Checks the drawing GUI's reactions to taps. Gui builds a fresh engine with a main camera at x =
 * 100, a GUI camera at the origin and a set of sprite widgets whose names carry their commands, a
 * pencil colour or a button, then adds GUI_Reactions_New; Tap turns a GUI world point into a touch
 * and release; Drawing plays a scenario over two sections. Gui sets the static settings and guiCam
 * that the helpers and asserts read, so every test calls it first.
 */
using System.IO;
using Beldero.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// The drawing GUI (GUI_Reactions_New) on sprite widgets seen through a GUI camera 1 unit = 76.8 px, at the
/// left of the screen; the drawing's main camera looks at x = 100, where a section waits for the scenario.
/// </summary>
public class DrawingGuiTests : System.IDisposable
{
    // The voice download that the game starts goes to the storage stand-in.
    readonly Storage _storage = new Storage();

    public void Dispose() { _storage.Dispose(); }

    static ContourAnalyzisSettings settings;
    static Camera guiCam;

    static GameObject Widget(Transform gui, string name, float x, float y, bool off = false)
    {
        // A 4 by 4 white texture at 4 pixels per unit gives a sprite 1 unit wide, centred on its
        // position by the 0.5 pivot.
        var blank = new Texture2D(4, 4);
        for (int i = 0; i < 16; i++) blank.SetPixel(i % 4, i / 4, Color.white);
        var go = new GameObject(name);
        go.transform.SetParent(gui, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(blank, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4f);
        go.AddComponent<SpriteGUIWidget>();
        go.AddComponent<WidgetWobbleReaction>();
        // An off widget gets a child named off, whose active state Off reads.
        if (off) Widget(go.transform, "off", 0f, 0f);
        return go;
    }

    static GUI_Reactions_New Gui(bool random = true)
    {
        Engine.Fresh();
        // Scenario variables are cleared so values set by one test don't reach the next.
        ScenarioPlayer.global_vars.Clear();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(100, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<SuperCam2>();
        guiCam = new GameObject("GUI Camera").AddComponent<Camera>();
        guiCam.transform.position = new Vector3(0, 0, -10);
        new GameObject("InputMT").AddComponent<InputMT>();
        new GameObject("SCENARIO_UP").AddComponent<ScenarioPlayer>();
        settings = new GameObject("Settings").AddComponent<ContourAnalyzisSettings>();
        var gui = new GameObject("GUI").AddComponent<SpriteGUIController>();
        gui.guiCamera = guiCam;
        // Positions are GUI units: pencils along y = -4, prev and next at x = -6 and 6, the top
        // buttons at y = 4; the tests tap these same points.
        Widget(gui.transform, "p1:color=255,0,0", -4, -4);
        Widget(gui.transform, "p2:color=0,230,0", -3, -4);
        Widget(gui.transform, "p3:color=eraser", -2, -4);
        // random: false leaves out just this pencil.
        if (random) Widget(gui.transform, "p4:color=random", -1, -4).AddComponent<WidgetSwirlReaction>();
        Widget(gui.transform, "b:prev", -6, 0, true);
        Widget(gui.transform, "b:next", 6, 0, true);
        Widget(gui.transform, "b:arrow", 4, -4);
        Widget(gui.transform, "b:camera", 6, 4, true);
        Widget(gui.transform, "b:camera2", -6, 4);
        Widget(gui.transform, "b:home", -4, 4);
        Widget(gui.transform, "b:dancing", 2, 4);
        var reactions = gui.gameObject.AddComponent<GUI_Reactions_New>();
        // A tenth of a second lets the widgets and reactions start.
        EngineLoop.RunSeconds(0.1f);
        return reactions;
    }

    static void Tap(float x, float y)
    {
        // The GUI camera maps the point, since the widgets lie under it, not under the main
        // camera.
        Input.SetTouch(0, guiCam.WorldToScreenPoint(new Vector3(x, y, 0)));
        // Press and release each get a frame, so one tap takes two frames.
        EngineLoop.Frame();
        Input.ReleaseTouch(0);
        EngineLoop.Frame();
    }

    static bool Off(string name) { return GameObject.Find(name).transform.GetChild(0).gameObject.activeSelf; }

    /// <summary>A scenario drawing two sections at x 98 and 102 (the second seen once the first is coloured).</summary>
    static ContourDrawable[] Drawing()
    {
        var secs = new ContourDrawable[2];
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("Sec" + i);
            // x 98 and 102, either side of the main camera at x = 100.
            go.transform.position = new Vector3(98 + 4 * i, 0, 0);
            secs[i] = go.AddComponent<ContourDrawable>();
            secs[i].NextOnComplete = false;
        }
        Scenario.Play("draw @Sec0\ndraw @Sec1\nenddraw 2", secs[0].gameObject, secs[1].gameObject);
        EngineLoop.RunSeconds(1f);
        return secs;
    }

    [Fact]
    public void ColourWidgetsSetTheMarkerAndTheEraserAndADrawStartPicksARandomPencil()
    {
        Gui();
        // Alpha 0 until a pencil is chosen.
        Assert.Equal(0, settings.MarkerColor.a);
        Tap(-4, -4);
        Assert.Equal(new Color32(255, 0, 0, 255), settings.MarkerColor);
        Assert.False(settings.MarkerIsEraser);
        Tap(-2, -4);
        Assert.True(settings.MarkerIsEraser);

        // The random pencil turns the eraser off; its colour comes when a drawing starts, one of
        // the two colour pencils.
        Tap(-1, -4);
        Assert.False(settings.MarkerIsEraser);
        Drawing();
        Assert.Equal(255, settings.MarkerColor.a);
        Assert.Contains(settings.MarkerColor, new[] { new Color32(255, 0, 0, 255), new Color32(0, 230, 0, 255) });
    }

    [Fact]
    public void WithoutARandomPencilNothingFailsBeforeOrAfterAPencilIsChosen()
    {
        string log = Engine.Output(() =>
        {
            Gui(random: false);
            Tap(-4, -4);
            Drawing();
        });
        // A fixed pencil and then a drawing leave its colour and log no exception.
        Assert.Equal(new Color32(255, 0, 0, 255), settings.MarkerColor);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void PrevAndNextAreOffUntilAllowedAndStepTheSections()
    {
        Gui();
        ContourDrawable[] secs = Drawing();
        // Both arrows start off; prev on the first section keeps that section active.
        Assert.True(Off("b:prev"));
        Assert.True(Off("b:next"));
        Tap(-6, 0);
        Assert.True(secs[0].DrawingEnabled);

        // A pencil is picked, section 0 is won, and three seconds pass for section 1 to open and
        // prev to turn on.
        Tap(-4, -4);
        secs[0].AutoWin();
        EngineLoop.RunSeconds(3f);
        Assert.True(secs[1].DrawingEnabled);
        Assert.False(Off("b:prev"));
        // Prev goes back to section 0, turning next on and prev off; next then returns to section
        // 1.
        Tap(-6, 0);
        EngineLoop.RunSeconds(1f);
        Assert.True(secs[0].DrawingEnabled);
        Assert.False(Off("b:next"));
        Assert.True(Off("b:prev"));
        Tap(6, 0);
        EngineLoop.RunSeconds(1f);
        Assert.True(secs[1].DrawingEnabled);
    }

    [Fact]
    public void TheCheatColoursTheLivingSectionAndTheCameraSavesAPictureOfIt()
    {
        Gui();
        ContourDrawable[] secs = Drawing();
        // A press on a pencil that lies over the section picks the colour and paints nothing.
        Widget(GameObject.Find("GUI").transform, "p5:color=255,0,0", -2, 0);
        Tap(-2, 0);
        EngineLoop.RunSeconds(0.5f);
        // The tap only picked the colour; nothing was painted.
        Assert.Equal(0f, secs[0].Completeness);
        // The camera2 widget at (-6, 4) completes the living section and opens the next.
        Tap(-6, 4);
        EngineLoop.RunSeconds(1.5f);
        Assert.Equal(1f, secs[0].Completeness);
        Assert.True(secs[1].DrawingEnabled);
        // The cheat tapped again at the same point colours the next section.
        Tap(-6, 4);
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(1f, secs[1].Completeness);

        // The camera widget at (6, 4) saves the screenshot read here; its pixel at the first
        // section's screen x must be the red that the cheat painted.
        Tap(6, 4);
        var shot = new Texture2D(1, 1);
        shot.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "MyScreenshots", "TestScreenshot.png")));
        Color32 centre = shot.GetPixel((int)Camera.main.WorldToScreenPoint(secs[0].transform.position).x, 384);
        Assert.Equal(new Color32(255, 0, 0, 255), centre);
        Assert.Equal(-1, ScreenFader.dir);
    }

    [Fact]
    public void TheArrowAsksForTheNextCharacter()
    {
        Gui();
        Tap(4, -4);
        Assert.Equal("1", Scenario.Var("[next]"));
        Assert.Equal(1, PlayerPrefs.GetInt("[arrow]"));
    }

    [Fact]
    public void DancingCanBeChosenAgainTwoSecondsAfterTheArrow()
    {
        Gui();
        // TapDancing is static, so it is reset first; a true can then come only from this tap, 2.1
        // s after the arrow.
        ChooseScript123.TapDancing = false;
        Tap(4, -4);
        EngineLoop.RunSeconds(2.1f);
        Tap(2, 4);
        Assert.True(ChooseScript123.TapDancing);
    }

    [Fact]
    public void HomeAndClearingTheGalleryReloadTheMainScene()
    {
        int loads = 0;
        Gui();
        // Scene 2, registered as Main, counts its loads.
        EngineLoop.RegisterScene(2, "Main", () => loads++);
        // A frame after [enddraw] turns true, CanRate is 1.
        ScenarioPlayer.SetBoolVar("[enddraw]", true);
        EngineLoop.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("CanRate"));
        // Home reloads the main scene within about a second, resets CanRate to 0 and clears
        // [enddraw].
        Tap(-4, 4);
        EngineLoop.RunSeconds(1.1f);
        Assert.Equal(1, loads);
        Assert.Equal(0, PlayerPrefs.GetInt("CanRate"));
        Assert.False(ScenarioPlayer.GetBoolVar("[enddraw]"));

        // The second Gui rebuilds the engine, so the scene is registered again; DoClearMenu stores
        // [endpers], 3, as drawedPerses and reloads the scene.
        Gui();
        EngineLoop.RegisterScene(2, "Main", () => loads++);
        ScenarioPlayer.SetIntVar("[endpers]", 3);
        Messenger.Broadcast("DoClearMenu");
        EngineLoop.RunSeconds(1.1f);
        Assert.Equal(3, PlayerPrefs.GetInt("drawedPerses"));
        Assert.Equal(2, loads);
    }
}

/*
 * Exercises the logo scene's tap handoff and the main scene's character menu by registering scene
 * builders with EngineLoop, loading them and driving time, touches and broadcast messages.
 * MainScene builds what Start123Beldero and the menu scenario look up: five character boxes with
 * sprites, their scenarios under an inactive holder, the lock and the menu script. StartMainScene
 * resets the engine, global scenario variables and the private static ifNext, then runs an
 * optional preparation before loading, so saved progress or purchases are in place when the scene
 * starts.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The logo scene's tap and the main scene: choosing drawing or dancing, the characters, the cap of the free game.</summary>
public class MainSceneTests : System.IDisposable
{
    // The voice download that the game starts goes to the storage stand-in.
    readonly Storage _storage = new Storage();

    public void Dispose() { _storage.Dispose(); }

    [Fact]
    public void TapOnTheLogoHandsOverToTheMainSceneButNotInItsFirstTwoSeconds()
    {
        Engine.Fresh();
        // Scene 2 is empty; the test only checks which build index is active.
        EngineLoop.RegisterScene(0, "Logo", () =>
        {
            TouchTests.CameraAndInput();
            TouchTests.Box("Logo", 0, 0).AddComponent<LogoTap>().levelToLoad = 2;
            new GameObject("SceneFader").AddComponent<SceneFader>();
        });
        EngineLoop.RegisterScene(2, "Main", () => { });
        EngineLoop.LoadSceneNow(0);

        // The tap at 1 s falls in the first two seconds and is ignored, so scene 0 is still active
        // at 2.5 s; the next tap hands over within 0.6 s.
        EngineLoop.RunSeconds(1f);
        TouchTests.Touch(new Vector2(512, 384), new Vector2(512, 384));
        EngineLoop.RunSeconds(1.5f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        TouchTests.Touch(new Vector2(512, 384), new Vector2(512, 384));
        EngineLoop.RunSeconds(0.6f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void ChoosingDancingPausesTheCharactersScenarioUntilTheChoiceThenPlaysTheDance()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        new GameObject("Fading").AddComponent<Fading>();
        var buttons = new GameObject("AnimDrawGUI_New").AddComponent<Animation>();
        buttons.AddClip(new AnimationClip { name = "Choose", length = 0.5f }, "Choose");
        new GameObject("ChooseScript123").AddComponent<ChooseScript123>();
        // Sets [choose] to 1, then branches on [toplay]; while the choice is open the player is
        // disabled and the Choose clip plays.
        ScenarioPlayer scenario = Scenario.Play(@"
[choose] := 1
wait 0.1
if [toplay] == 1
  [played] := dance
if [toplay] == 0
  [played] := drawing
");
        scenario.transform.parent = new GameObject("ScenROOT").transform;

        EngineLoop.RunSeconds(0.3f);
        Assert.False(scenario.enabled);
        Assert.True(buttons.IsPlaying("Choose"));
        EngineLoop.RunSeconds(1f);
        Assert.Null(Scenario.Var("[played]"));

        // Within 0.2 s of TapDancing, [choose] is back to 0 and [toplay] is 1; the flag is then
        // cleared and the resumed scenario takes the dance branch.
        ChooseScript123.TapDancing = true;
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal("0", Scenario.Var("[choose]"));
        Assert.Equal("1", Scenario.Var("[toplay]"));
        EngineLoop.RunSeconds(1.5f);
        Assert.True(scenario.enabled);
        Assert.Equal("dance", Scenario.Var("[played]"));
        Assert.False(ChooseScript123.TapDancing);
    }

    /// <summary>
    /// The main scene as the code expects it: ScenROOT, UIContainer, Fading, the lock on "numbers", five characters
    /// (Pers0..4, one unit apart from x -4, y -2.5) and their scenarios (Scen0..4, each setting [played]), the menu
    /// scenario (a tap on Pers0 plays Scen0; [ifnext] 3 plays Scen3) and Start123Beldero.
    /// </summary>
    static void MainScene()
    {
        TouchTests.CameraAndInput();
        new GameObject("UIContainer");
        new GameObject("Fading").AddComponent<Fading>();
        var root = new GameObject("ScenROOT");
        var holder = new GameObject("Scenars");
        holder.SetActive(false);
        var lockButton = TouchTests.Box("Lock", 6, 4);
        lockButton.AddComponent<IAPUILockButton>().productName = "numbers";
        new GameObject("Icon").transform.parent = lockButton.transform;
        var row = new GameObject("Characters");
        var texture = new Texture2D(4, 4);
        // Every object the menu script names with @ must be in this list passed to Parse.
        var objects = new System.Collections.Generic.List<Object> { root };
        var start = TouchTests.Box("Start123Beldero", 0, 0).AddComponent<Start123Beldero>();
        start.tapObjects = new Start123Beldero.GhostObject[5];
        start.Scenars = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // Characters stand at x -4, -2, 0, 2 and 4 on y -2.5, under the Characters row.
            GameObject pers = TouchTests.Box("Pers" + i, -4 + 2 * i, -2.5f, row.transform);
            // 4 pixels at 4 per unit make a one-unit sprite whose material alpha Alpha reads.
            pers.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4f);
            start.tapObjects[i] = new Start123Beldero.GhostObject { pers = pers };
            // wait 100 keeps each scenario running for the whole test once it has set [played].
            ScenarioPlayer scenario = Scenario.Play("[played] := " + i + "\nwait 100");
            scenario.name = "Scen" + i;
            scenario.transform.parent = holder.transform;
            start.Scenars[i] = scenario.gameObject;
            objects.Add(pers);
            objects.Add(scenario.gameObject);
        }
        start.lockControll = lockButton;
        start.leftOnPromo = start.rightOnPromo = start.leftOffPromo = start.rightOffPromo = new GameObject("Promo");
        var menu = new GameObject("SCENARIO_UP").AddComponent<ScenarioPlayer>();
        // After 1.5 s the menu clones Scen3 under ScenROOT when [ifnext] is 3, otherwise it waits
        // for a touch on Pers0 and clones Scen0; both broadcast ClickPers.
        menu.scenario = Scenario.Parse(@"
wait 1.5
if [ifnext] == 3
  clone P children @Scen3
    @ScenROOT
  broadcast ClickPers 4 ^
nested -1
  touch
    var=pers0 @Pers0
  if [pers0] == 1
    clone P children @Scen0
      @ScenROOT
    broadcast ClickPers 1 ^
", objects.ToArray());
    }

    static void StartMainScene(System.Action prepare = null)
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        // ifNext is a private static on Start123Beldero that Engine.Fresh does not reset, so it is
        // cleared by reflection.
        typeof(Start123Beldero).GetField("ifNext", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        prepare?.Invoke();
        EngineLoop.RegisterScene(2, "Main", MainScene);
        EngineLoop.LoadSceneNow(2);
    }

    static float Alpha(int character) { return GameObject.Find("Pers" + character).GetComponent<Renderer>().material.color.a; }

    [Fact]
    public void TapOnTheFirstCharacterPlaysItsScenarioUnderScenROOTAndHidesTheUI()
    {
        StartMainScene();
        EngineLoop.RunSeconds(1.6f);
        // Without the purchase the cap [max] is 4 and only the first character is fully shown; the
        // rest sit at alpha 0.65.
        Assert.Equal("4", Scenario.Var("[max]"));
        Assert.Equal(new[] { 1f, 0.65f, 0.65f, 0.65f, 0.65f }, Enumerable.Range(0, 5).Select(Alpha));

        TouchTests.Touch(TouchTests.At(-4, -2.5f), TouchTests.At(-4, -2.5f));
        EngineLoop.RunSeconds(2f);
        Assert.Equal("Scen0", GameObject.Find("ScenROOT").transform.GetChild(0).name);
        Assert.Equal("0", Scenario.Var("[played]"));
        Assert.Equal(1, PlayerPrefs.GetInt("GetPers"));
        Assert.Null(GameObject.Find("UIContainer"));
        Assert.True(AppState.instance.lockWidgets);
    }

    [Fact]
    public void NextReloadsTheSceneOnTheNextCharacterAndTheFourthOpensTheStoreWindowWhosePurchaseFailsLeavingTheCap()
    {
        StartMainScene();
        // With GetPers at 3 and a Scen2 already under ScenROOT, [next] moves on: by 1.1 s [ifnext]
        // is 3 and GetPers is 4.
        PlayerPrefs.SetInt("GetPers", 3);
        Object.Instantiate(Object.FindObjectOfType<Start123Beldero>().Scenars[2], GameObject.Find("ScenROOT").transform).name = "Scen2";
        ScenarioPlayer.global_vars["[next]"] = "1";
        EngineLoop.RunSeconds(1.1f);
        Assert.Equal("3", Scenario.Var("[ifnext]"));
        Assert.Equal(4, PlayerPrefs.GetInt("GetPers"));

        EngineLoop.RunSeconds(1.3f);
        // The fourth character opens the store window; after a failed purchase and a close, Scen3
        // still plays, the cap stays 4 and character 4 stays faded.
        Assert.Equal("IAPUIView", GameObject.Find("UIContainer").transform.GetChild(0).name);
        Assert.True(AppState.instance.isShowInAppUIView);
        Messenger.Broadcast("mg_iapAction", IAPAction.Purchase, "numbers");
        Messenger.Broadcast("mg_iapCloseUIView", false);
        EngineLoop.RunSeconds(2f);
        Assert.Equal("3", Scenario.Var("[played]"));
        Assert.Equal("4", Scenario.Var("[max]"));
        Assert.NotNull(GameObject.Find("Lock"));
        Assert.Equal(0.65f, Alpha(4));
    }

    [Fact]
    public void WithNumbersBoughtTheLockGoesAndTheCapRisesToTen()
    {
        StartMainScene(() => InAppProducts.instance.MarkOwned("numbers"));
        EngineLoop.RunSeconds(1f);
        Assert.Null(GameObject.Find("Lock"));
        Assert.Equal("10", Scenario.Var("[max]"));
        Assert.Equal("0", Scenario.Var("[isblockpers]"));
    }

    [Fact]
    public void DrawnCharactersAndTheNextOneShowWhileTheOthersStayFaded()
    {
        // With two characters drawn, indices 0 to 2 show: the drawn ones and the next.
        StartMainScene(() => PlayerPrefs.SetInt("drawedPerses", 2));
        EngineLoop.RunSeconds(1f);
        Assert.Equal(new[] { 1f, 1f, 1f, 0.65f, 0.65f }, Enumerable.Range(0, 5).Select(Alpha));
    }

    [Fact]
    public void HomeLeavesTheCharactersScenarioForTheMenu()
    {
        StartMainScene();
        EngineLoop.RunSeconds(1.6f);
        TouchTests.Touch(TouchTests.At(-4, -2.5f), TouchTests.At(-4, -2.5f));
        EngineLoop.RunSeconds(1f);
        // Within 2 s TapBack is cleared, ScenROOT is empty and [ifnext] is 0; two more seconds
        // show nothing is cloned back in.
        Start123Beldero.TapBack = true;
        EngineLoop.RunSeconds(2f);
        Assert.False(Start123Beldero.TapBack);
        Assert.Equal(0, GameObject.Find("ScenROOT").transform.childCount);
        Assert.Equal("0", Scenario.Var("[ifnext]"));
        EngineLoop.RunSeconds(2f);
        Assert.Equal(0, GameObject.Find("ScenROOT").transform.childCount);
    }

    [Fact]
    public void WrongPickPointsTheHintAtTheNextCharacterToDrawFlippedFromTheEighthOn()
    {
        Engine.Fresh();
        // With [endpers] 7 the hand should point at Pers7, at x 7 in this row of unit-spaced
        // boxes.
        PlayerPrefs.SetInt("[endpers]", 7);
        InAppProducts.instance.MarkOwned("numbers");
        var row = new GameObject("Characters");
        for (int i = 0; i < 10; i++)
            TouchTests.Box("Pers" + i, i, 0, row.transform);
        var hint = new GameObject("GalleryHint");
        var hand = new GameObject("Hand");
        hand.transform.parent = hint.transform;
        hand.AddComponent<Animation>().clip = new AnimationClip { name = "Point", length = 1f };
        hand.SetActive(false);
        // Start_SceneObject is private, so the row is assigned by reflection before the first
        // frame.
        typeof(GalleryHint).GetField("Start_SceneObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hint.AddComponent<GalleryHint>(), row);
        EngineLoop.Frame();

        Messenger.Broadcast("ClickWrongPers");
        EngineLoop.RunSeconds(0.2f);
        Assert.True(hand.activeSelf);
        Assert.Equal(7f, hand.transform.position.x);
        // The hand is flipped vertically from the eighth character on and hides again within 1.5
        // s.
        Assert.Equal(new Vector3(1, -1, 1), hand.transform.localScale);
        EngineLoop.RunSeconds(1.5f);
        Assert.False(hand.activeSelf);

        // After ClickPers 8 a wrong pick no longer shows the hand.
        Messenger.Broadcast("ClickPers", "8");
        EngineLoop.RunSeconds(5f);
        Messenger.Broadcast("ClickWrongPers");
        EngineLoop.RunSeconds(0.2f);
        Assert.False(hand.activeSelf);
    }
}

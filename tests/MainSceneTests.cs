using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The logo scene's tap and the main scene: choosing drawing or dancing, the characters, the cap of the free game.</summary>
public class MainSceneTests
{
    [Fact]
    public void TapOnTheLogoHandsOverToTheMainSceneButNotInItsFirstTwoSeconds()
    {
        Engine.Fresh();
        EngineLoop.RegisterScene(0, "Logo", () =>
        {
            TouchTests.CameraAndInput();
            TouchTests.Box("Logo", 0, 0).AddComponent<LogoTap>().levelToLoad = 2;
            new GameObject("SceneFader").AddComponent<SceneFader>();
        });
        EngineLoop.RegisterScene(2, "Main", () => { });
        EngineLoop.LoadSceneNow(0);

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

        ChooseScript123.TapDancing = true;
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal("0", Scenario.Var("[choose]"));
        Assert.Equal("1", Scenario.Var("[toplay]"));
        EngineLoop.RunSeconds(1.5f);
        Assert.True(scenario.enabled);
        Assert.Equal("dance", Scenario.Var("[played]"));
        Assert.False(ChooseScript123.TapDancing);
    }

    [Fact]
    public void WrongPickPointsTheHintAtTheNextCharacterToDrawFlippedFromTheEighthOn()
    {
        Engine.Fresh();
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
        typeof(GalleryHint).GetField("Start_SceneObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hint.AddComponent<GalleryHint>(), row);
        EngineLoop.Frame();

        Messenger.Broadcast("ClickWrongPers");
        EngineLoop.RunSeconds(0.2f);
        Assert.True(hand.activeSelf);
        Assert.Equal(7f, hand.transform.position.x);
        Assert.Equal(new Vector3(1, -1, 1), hand.transform.localScale);
        EngineLoop.RunSeconds(1.5f);
        Assert.False(hand.activeSelf);

        Messenger.Broadcast("ClickPers", "8");
        EngineLoop.RunSeconds(5f);
        Messenger.Broadcast("ClickWrongPers");
        EngineLoop.RunSeconds(0.2f);
        Assert.False(hand.activeSelf);
    }
}

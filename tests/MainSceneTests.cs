using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The logo scene's tap and the main scene: choosing drawing or dancing, the characters, the cap of the free game.</summary>
public class MainSceneTests
{
    [Fact]
    public void TapOnTheLogoHandsOverBeforeTheIntroEndsButNotInItsFirstTwoSeconds()
    {
        Engine.Fresh();
        EngineLoop.RegisterScene(0, "Logo", () =>
        {
            TouchTests.CameraAndInput();
            var logo = TouchTests.Box("Logo", 0, 0);
            logo.AddComponent<Animation>().clip = new AnimationClip { name = "Intro", length = 10f };
            logo.AddComponent<LoadScene>();
            logo.AddComponent<LogoTap>().levelToLoad = 2;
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
}

/*
 * Checks the start-up path and the settings and analytics keys the game builds. The logo scene's
 * intro animation hands over to scene 2 once it ends. PrjSettings falls back to the std store when
 * the current platform has no entry. Analytics keys are assembled from their slots and logged
 * through AnalyticsService.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void LogoSceneHandsOverToTheMainSceneWhenItsIntroEnds()
    {
        Engine.Fresh();
        EngineLoop.RegisterScene(0, "Logo", () =>
        {
            var logo = new GameObject("Logo");
            logo.AddComponent<Animation>().clip = new AnimationClip { name = "Intro", length = 1f };
            logo.AddComponent<LoadScene>();
        });
        EngineLoop.RegisterScene(2, "Main", () => new GameObject("MainMarker"));
        EngineLoop.LoadSceneNow(0);

        // At 0.5 s the 1 s intro is still playing, so scene 0 stays; by 1.5 s scene 2 is loaded
        // and the logo object is gone.
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        EngineLoop.RunSeconds(1f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.Find("MainMarker"));
        Assert.Null(GameObject.Find("Logo"));
    }

    [Fact]
    public void SettingsWithNoEntryForTheEditorTakeTheDefaultStore()
    {
        var settings = ScriptableObject.CreateInstance<PrjSettings>();
        // Reflection fills the private _platformSettings with only an android entry, so the
        // platform the editor runs on finds no entry and falls back to std.
        typeof(PrjSettings).GetField("_platformSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(settings, new Dictionary<MageAppPlatform, PrjSettings.PrjPlatformSettings> { { MageAppPlatform.android, new PrjSettings.PrjPlatformSettings { appStore = MageAppStore.google } } });
        Assert.Equal(MageAppStore.std, settings.activePlatformSettings.appStore);
    }

    [Fact]
    public void AnalyticsEventReachesAnalyticsUnderTheBuiltKey()
    {
        Engine.Fresh();
        // The built key is app_all_gp_loadMenu, and the tracked event logs its parameters as
        // {percent=40}.
        string key = AnalyticsKey.Create(new AppAnalyticsKey("gp", "loadMenu").SetStore());
        string log = Engine.Output(() =>
            AnalyticsService.instance.TrackEvent(key, new Dictionary<string, object> { { "percent", 40 } }));

        Assert.Equal("app_all_gp_loadMenu", key);
        Assert.Contains("Analytics.CustomEvent app_all_gp_loadMenu {percent=40}", log);
    }

    [Fact]
    public void AnalyticsKeyPutsTheModeFirstAndDropsUnsetSlots()
    {
        // The key begins with exp, from MarkAsExperimental, ahead of rnv and ends with the
        // language fr. MarkAsTest leaves no visible mark in it.
        var key = new RennoviaAnalyticsKey("ai", "configVersion").SetLanguage(MageAppUILang.fr).MarkAsTest().MarkAsExperimental();
        Assert.Equal("exp_rnv_all_ai_configVersion_fr", AnalyticsKey.Create(key));
    }
}

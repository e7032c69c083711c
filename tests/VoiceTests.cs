/*
 * Checks where voice bundles come from for each device language and how a scenario waits on them.
 * The default language plays from streaming assets, a language on the server is downloaded while a
 * load menu blocks the scenario, and a language the server lacks ends in one 404 with the scenario
 * carrying on. A last test loads a small switch scene twice to check that muting music and voice
 * persists across an engine reset. Each test sets the device language, and Dispose restores
 * English afterwards.
 */
using System.IO;
using System.Reflection;
using Beldero.Utils;
using UnityEngine;
using Xunit;

/// <summary>Voice bundles per language, the load menu that waits for them, and the music and voice switches.</summary>
public class VoiceTests : System.IDisposable
{
    /// <summary>The device language a test set is put back after it.</summary>
    public void Dispose() { Application.systemLanguage = SystemLanguage.English; }

    /// <summary>The main scene's part for voices: a camera, the UI container and the voice bundles.</summary>
    static void Scene(SystemLanguage device)
    {
        // Starts from a fresh engine with no scenario globals, so a variable such as [after]
        // cannot carry over from an earlier test.
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        // The device language is set before the voice bundles are created, so anything they read
        // on creation sees the test's language.
        Application.systemLanguage = device;
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("UIContainer_New");
        new GameObject("AudioBundle").AddComponent<AudioBundle>();
    }

    static GameObject Menu() { return GameObject.Find("LoadMenu(Clone)"); }

    [Fact]
    public void DefaultLanguageVoicesPlayFromStreamingAssetsAfterTheStartMenu()
    {
        using (new Storage())
        {
            Scene(SystemLanguage.English);
            // The menu is created by hand under the container, and the initializer's private
            // LoadMenu field is pointed at it through reflection.
            GameObject menu = Object.Instantiate(Resources.Load<GameObject>("UI/LoadMenu"), GameObject.Find("UIContainer_New").transform);
            var init = new GameObject("LoadMenuInitialize").AddComponent<LoadMenuInitialize>();
            typeof(LoadMenuInitialize).GetField("LoadMenu", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(init, menu);

            Storage.RunUntil(() => menu == null);
            // For the default language the server answers 404, yet the sound is found and reported
            // as an integral bundle.
            Assert.Equal(404, AudioBundle.Instance.DownloadingProgress.responseCode);
            Scenario.Play("voiceB SUN_01");
            EngineLoop.Frame();
            Assert.NotNull(Audio.FindSound("SUN_01"));
            Assert.True(AudioBundle.Instance.IsIntegralAssetBundles("SUN_01"));
        }
    }

    [Fact]
    public void ServerOnlyLanguageIsDownloadedWhileTheLoadMenuShowsThenItsVoicesPlay()
    {
        using (var storage = new Storage())
        {
            string bundle = Path.Combine(storage.Objects, "audio", "ru");
            // The good bundle is kept in memory so it can be put back once the download has
            // retried enough times.
            string good = File.ReadAllText(bundle);
            // The first try gets no bundle, so the download is still on when the menu is asked for.
            File.WriteAllText(bundle, "not a bundle");
            Scene(SystemLanguage.Russian);
            Assert.Equal("ru", AppState.instance.currentLangStr);
            Scenario.Play("wait 0.1\nLoadMenu N=1\nvoiceB SUN_01\n[after] := 1");

            // Waits until the download has made 119 attempts, then restores the good bundle so a
            // later attempt can succeed.
            Storage.RunUntil(() => AudioBundle.Instance.DownloadingProgress != null && AudioBundle.Instance.DownloadingProgress.Attempts == 119);
            File.WriteAllText(bundle, good);
            Storage.RunUntil(() => Menu() != null);
            // While the load menu is up the scenario has not reached [after]; it stays blocked on
            // LoadMenu.
            Assert.Null(Scenario.Var("[after]"));

            Storage.RunUntil(() => Menu() == null && Audio.FindSound("SUN_01") != null);
            Assert.True(AudioBundle.Instance.DownloadingProgress.isDone);
            // The voice now comes from the downloaded bundle, so it is not reported as integral.
            Assert.False(AudioBundle.Instance.IsIntegralAssetBundles("SUN_01"));
        }
    }

    [Fact]
    public void LanguageTheServerLacksEndsWithIts404AndTheScenarioGoesOn()
    {
        using (new Storage())
        {
            Scene(SystemLanguage.German);
            Scenario.Play("wait 0.1\nLoadMenu N=1\nvoiceB SUN_01\n[after] := 1");
            string log = Engine.Output(() => Storage.RunUntil(() => Scenario.Var("[after]") != null));

            Assert.Equal("de", AppState.instance.currentLangStr);
            Assert.Equal(404, AudioBundle.Instance.DownloadingProgress.responseCode);
            // The 404 is logged exactly once, no load menu appears and no sound is loaded, yet the
            // scenario reaches [after].
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "DownloadingProgress: de: HTTP/1.1 404"));
            Assert.Null(Menu());
            Assert.Null(Audio.FindSound("SUN_01"));
        }
    }

    [Fact]
    public void MusicAndVoiceSwitchesMuteTheirSoundAndAreKeptAcrossARestart()
    {
        Engine.Fresh();
        // [vol] starts at "1"; muting the voice must turn it to "0".
        ScenarioPlayer.global_vars["[vol]"] = "1";
        EngineLoop.RegisterScene(1, "Switches", Switches);
        EngineLoop.LoadSceneNow(1);
        var musicButton = GameObject.Find("buttonMusic").GetComponent<CustomAudioModeBtn>();
        SoundBtnReaction music = GameObject.Find("MusicSlider").GetComponent<SoundBtnReaction>();
        SoundBtnReaction voice = GameObject.Find("VoiceSlider").GetComponent<SoundBtnReaction>();
        EngineLoop.RunSeconds(0.1f);
        AudioSource source = GameObject.Find("_fvtAuto_Music").GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        // The music knob starts at x = 245, its on place.
        Assert.Equal(245f, music.button.transform.localPosition.x);

        // The first touch lands on the music slider at y = 2 and the second on the voice slider at
        // y = -2.
        TouchTests.Touch(TouchTests.At(0, 2), TouchTests.At(0, 2));
        EngineLoop.RunSeconds(1f);
        TouchTests.Touch(TouchTests.At(0, -2), TouchTests.At(0, -2));
        EngineLoop.RunSeconds(2f);
        Assert.False(source.isPlaying);
        Assert.Equal(0, musicButton.Mode);
        // The knobs glide until they are within half a unit of the off place.
        Assert.Equal(131, System.Math.Round(music.button.transform.localPosition.x));
        Assert.Equal(0f, Audio.VoiceVolume);
        Assert.Equal("0", Scenario.Var("[vol]"));
        Assert.Equal(131, System.Math.Round(voice.button.transform.localPosition.x));

        EngineLoop.Reset();
        // After the reset [vol] is set back to "1" and the scene reloaded. After a single frame
        // both knobs sit exactly at 131 and [vol] reads "0", so the muted state outlasted the
        // restart.
        ScenarioPlayer.global_vars["[vol]"] = "1";
        EngineLoop.RegisterScene(1, "Switches", Switches);
        EngineLoop.LoadSceneNow(1);
        music = GameObject.Find("MusicSlider").GetComponent<SoundBtnReaction>();
        voice = GameObject.Find("VoiceSlider").GetComponent<SoundBtnReaction>();
        EngineLoop.Frame();
        Assert.Equal(131f, music.button.transform.localPosition.x);
        Assert.Equal(131f, voice.button.transform.localPosition.x);
        Assert.Equal("0", Scenario.Var("[vol]"));
    }

    /// <summary>The music switch and the music and voice sliders, as a scene the engine loads.</summary>
    static void Switches()
    {
        // The camera sits at z = -10, looking at the switches on the z = 0 plane.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        new GameObject("InputMT").AddComponent<InputMT>();
        var musicButton = new GameObject("buttonMusic").AddComponent<CustomAudioModeBtn>();
        // The music switch plays "Audio/Music" with no start delay.
        musicButton.uriAudioObject = "Audio/Music";
        musicButton.delayStartAudio = 0f;
        Slider("MusicSlider", 2, SoundBtnReaction.SoundMode.music);
        Slider("VoiceSlider", -2, SoundBtnReaction.SoundMode.voice);
    }

    static SoundBtnReaction Slider(string name, float y, SoundBtnReaction.SoundMode mode)
    {
        GameObject go = TouchTests.Box(name, 0, y);
        // The slider is stretched to eight units wide, and its child "Knob" is the part the
        // component moves.
        go.transform.localScale = new Vector3(8, 1, 1);
        var knob = new GameObject("Knob");
        knob.transform.parent = go.transform;
        var slider = go.AddComponent<SoundBtnReaction>();
        slider.mode = mode;
        slider.button = knob;
        return slider;
    }
}

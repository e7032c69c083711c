using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using RENNOVIA.Services.Shell;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Cross-promotion against the storage stand-in (a copy of its data): the promo config (v3) and app-id
/// list (v5), the English icon and banner bundles of two apps (sunny, moony).
/// </summary>
public class CrossPromoTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so every test gets its
    /// own copy of the stored data and may break bundle files without touching other tests.
    /// </summary>
    readonly Storage _storage = new Storage();

    public void Dispose() { _storage.Dispose(); }

    /// <summary>
    /// For example, Bundle("sunny", "ico") gives the file
    /// appcommunication/release/sunny/std-prefab-sunny-ico-1-2-en.unity3d under the storage
    /// objects; tests delete or overwrite these files to make a download fail.
    /// </summary>
    string Bundle(string tag, string kind) { return Path.Combine(_storage.Objects, "appcommunication/release", tag, "std-prefab-" + tag + "-" + kind + "-1-2-en.unity3d"); }

    /// <summary>A fresh engine whose remote settings (beside the stand-in's) name the versions given.</summary>
    void Start(int configVersion = 3, params (string key, object value)[] more)
    {
        Engine.Fresh();
        // The saved files' paths are taken once a run, under the first test's data folder.
        foreach (string saved in new[] { CrossPromoState.localUri, AppsIdentifiersState.localUri })
        {
            // The folder is made first because File.Delete throws on a missing directory, though
            // not on a missing file; with both saved files gone, the first run has no saved
            // version and must fetch config and app-id list.
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
        }
        var settings = JObject.Parse(File.ReadAllText(RemoteSettings.filePath));
        // The config version the client accepts; the stored config is version 3, so passing 4
        // makes the fetched config be refused.
        settings[CPRemoteSettings.configVersionKey] = configVersion;
        settings[CPRemoteSettings.useSharedConfigKey] = true;
        // The app-id list version, 5, the one stored.
        settings[AnalyticsKey.Create(new RennoviaAnalyticsKey("ai", "configVersion"))] = 5;
        // Two promo places, one for each stored app; a test can give another count through more,
        // which is applied after and so wins.
        settings["CountCrossPromo"] = 2;
        // JToken.FromObject turns the tuples' int, bool or string values into JSON; a key given
        // twice keeps its last value.
        foreach (var (key, value) in more) settings[key] = JToken.FromObject(value);
        File.WriteAllText(RemoteSettings.filePath, settings.ToString());
    }

    /// <summary>What the main scene holds for the promo: camera, UI container, the services as the code makes them.</summary>
    static void Scene()
    {
        // Analytics are sent even in the editor, and the tests read their lines, such as
        // stage=loadSuccess, from the log.
        AppSettings.instance.promo.sendAnalyticsInEditor = true;
        // Camera.main finds the camera by this tag; the banner and button tests map world points
        // to screen points through it.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        // Found by name later: the in-app banner test checks that the shown banner is parented to
        // it.
        new GameObject("UIContainer");
        AppsIdentifiersContoller.Run(false);
        CrossPromoStateController.Run(false);
        new GameObject("RemoteSettingsController").AddComponent<RemoteSettingsController>();
    }

    /// <summary>The main scene is made, then frames run until the condition holds.</summary>
    static void Run(Func<bool> done)
    {
        // The scene is built anew on every call, so a run after EngineLoop.Reset gets its own
        // camera and controllers; RunUntil then steps frames until done holds, with 20 as its
        // bound.
        Scene();
        Storage.RunUntil(done, 20);
    }

    /// <summary>
    /// 2 means both stored apps have their icon loaded, the usual sign here that a run has finished
    /// loading.
    /// </summary>
    static int Icons() { return CrossManager.instance.CountIconsForCurrentLanguage(); }

    [Fact]
    public void ConfigAndAppIdsAreFetchedOnlyForANewRemoteVersionSavedAndUsed()
    {
        Start();
        // No saved file exists yet, so this run must request the config and use version 3.
        string log = Engine.Output(() => Run(() => Icons() == 2));
        Assert.Contains("stage=configRequest", log);
        Assert.Contains("configUsedVersion=3", log);
        // Both files are saved with the versions fetched: 3 for the config, 5 for the app-id list.
        Assert.Equal(3, CrossPromoState.CreateFromFile(CrossPromoState.localUri).codeVersion);
        Assert.Equal(5, AppsIdentifiersState.CreateFromFile(AppsIdentifiersState.localUri).codeVersion);
        Assert.Equal("com.bridetia.moony", AppsIdentifiersContoller.instance.GetAppIdentifierInfoByTag("moony").appId);

        EngineLoop.Reset(); // the app starts again on the same device
        // The remote versions equal the saved ones, so this run reads the config from the file: no
        // request, the saved version 3, and sameValue as the reason for no update.
        log = Engine.Output(() => Run(() => Icons() == 2));
        Assert.DoesNotContain("stage=configRequest", log);
        Assert.Contains("configSavedVersion=3", log);
        Assert.Contains("rsNoUpdateReason=sameValue", log);
    }

    [Fact]
    public void AConfigOfAnotherVersionThanTheRemoteOneIsRefused()
    {
        // Remote version 4 against the stored config of version 3.
        Start(configVersion: 4);
        // No icon will ever arrive here, so the wait ends instead when the manager is initialised
        // and the state controller has stopped waiting.
        string log = Engine.Output(() => Run(() => CrossManager.instance.initialized && !CrossPromoStateController.instance.waitingForUpdate));
        Assert.Contains("configFailureReason=versionMismatch", log);
        // The refused config is not saved, and with no config there are no icons.
        Assert.False(File.Exists(CrossPromoState.localUri));
        Assert.Equal(0, Icons());
    }

    [Fact]
    public void IconsAndBannersAreDownloadedOnceAndServedFromTheCacheAfterwards()
    {
        Start();
        string log = Engine.Output(() => Run(() => Icons() == 2 && GameObject.Find("sunny-banner-en") != null && GameObject.Find("moony-banner-en") != null));
        // Four loadSuccess lines, one for each of sunny and moony, icon and banner: each bundle is
        // loaded once.
        Assert.Equal(4, log.Split('\n').Count(l => l.Contains("stage=loadSuccess")));
        // Copies follow the app order, sunny first, and each gets an animation controller.
        PromoIconCopy first = CrossManager.instance.GetIconCopyByIndex(0);
        Assert.Equal("sunny", first.appTag);
        Assert.NotNull(first.animationController);

        EngineLoop.Reset(); // the app starts again on the same device
        // After the restart every bundle comes from the cache: no request line and no load line at
        // all.
        log = Engine.Output(() => Run(() => Icons() == 2 && GameObject.Find("moony-banner-en") != null));
        Assert.DoesNotContain("stage=request", log);
        Assert.DoesNotContain("stage=loadSuccess", log);
    }

    [Fact]
    public void AMissingBundleIsGivenUpAndAnotherFailureIsTriedAgain()
    {
        // A deleted file gives a 404; the file holding text instead of a bundle gives
        // emptyContent, the two reasons the wait below expects.
        File.Delete(Bundle("sunny", "ico"));
        // The real moony bytes are kept to be written back once its failure is logged.
        byte[] moony = File.ReadAllBytes(Bundle("moony", "ico"));
        File.WriteAllText(Bundle("moony", "ico"), "not a bundle");
        // A request delay of 1 between bundle tries, and extended bundle analytics for the lines
        // with attempt numbers checked below.
        Start(3, (CPRemoteSettings.bundleRequestDelayKey, 1), (CPRemoteSettings.extendedBundleAnalyticsKey, true));

        // Console.Out is swapped instead of using Engine.Output because the wait condition must
        // read the log while frames run; finally restores the old writer even if a wait throws.
        var log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        try
        {
            Run(() => log.ToString().Contains("reason=404") && log.ToString().Contains("reason=emptyContent"));
            // With the moony file restored its retry can succeed, so the wait ends with exactly
            // one icon, moony's.
            File.WriteAllBytes(Bundle("moony", "ico"), moony);
            Storage.RunUntil(() => Icons() == 1);
        }
        finally { Console.SetOut(old); }
        Assert.Equal("moony", CrossManager.instance.GetIconCopyByIndex(0).appTag);
        Assert.Contains("{reason=404, bundle=sunny-ico-1-2-en, stage=loadFailure, attempt=1, server=OVH}", log.ToString());
        // A 404 ends that bundle after attempt 1, while the emptyContent failure leads to a second
        // request.
        Assert.DoesNotContain("bundle=sunny-ico-1-2-en, stage=request, attempt=2", log.ToString());
        Assert.Contains("bundle=moony-ico-1-2-en, stage=request, attempt=2", log.ToString());
    }

    [Fact]
    public void ABundleThatIsTriedAgainKeepsItsPlace()
    {
        // Only sunny's icon file is broken, and a single place is set, overriding the 2 that Start
        // writes first.
        byte[] sunny = File.ReadAllBytes(Bundle("sunny", "ico"));
        File.WriteAllText(Bundle("sunny", "ico"), "not a bundle");
        Start(3, ("CountCrossPromo", 1), (CPRemoteSettings.bundleRequestDelayKey, 1));
        var log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        try
        {
            // After the first failure the file is fixed and frames run until the retried sunny
            // icon is in the scene.
            Run(() => log.ToString().Contains("reason=emptyContent"));
            File.WriteAllBytes(Bundle("sunny", "ico"), sunny);
            Storage.RunUntil(() => GameObject.Find("sunny-ico-en") != null);
            // A further second gives moony time to take the place if it were handed over; the
            // asserts check that it was not.
            EngineLoop.RunSeconds(1f);
        }
        finally { Console.SetOut(old); }
        // The one place waits for the bundle tried again; moony is not loaded beside it.
        Assert.Equal(1, Icons());
        Assert.Equal("sunny", CrossManager.instance.GetIconCopyByIndex(0).appTag);
    }

    [Fact]
    public void ALanguageClearedAndRunAgainLoadsEachIconOnce()
    {
        Start();
        CrossLoader loader = null;
        Engine.Output(() =>
        {
            // The loader is caught inside the wait condition, as soon as the manager has its
            // CrossLoader component.
            Run(() => (loader = CrossManager.instance.GetComponent<CrossLoader>()) != null);
            // Clearing and restarting English while the first run's loads may still be going on.
            loader.ClearLangData(MageAppUILang.en);
            // A place more than the two listed apps.
            loader.RunDownloader(MageAppUILang.en, 3);
            Storage.RunUntil(() => GameObject.Find("moony-banner-en") != null);
            EngineLoop.RunSeconds(1f);
        });
        // Two originals for two apps: the second run loads no icon twice, even with three places.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PromoIconOriginal>().Length);
    }

    [Fact]
    public void AFailureThatArrivesAfterItsLanguageIsClearedLetsTheLanguageRunAgain()
    {
        // sunny's icon bundle is missing, so its request fails with 404.
        File.Delete(Bundle("sunny", "ico"));
        Start();
        CrossLoader loader = null;
        bool failed = false;
        Engine.Output(() =>
        {
            // Waiting for the English loader to run means the clear below comes while sunny's
            // failing request is in flight.
            Run(() => (loader = CrossManager.instance.GetComponent<CrossLoader>()) != null && loader.IsLoaderRunning(MageAppUILang.en));
            loader.ClearLangData(MageAppUILang.en);
            // Heard after the loader's own handler of the same request.
            CrossManager.instance.bundleManager.GetPrefabAsync("std-prefab-sunny-ico-1-2-en", null, args => failed = true);
            Storage.RunUntil(() => failed);
            // The language runs again after the late failure; with sunny's bundle gone only
            // moony's icon comes, in place 0.
            loader.RunDownloader(MageAppUILang.en, 2);
            Storage.RunUntil(() => Icons() == 1);
        });
        Assert.Equal("moony", CrossManager.instance.GetIconCopyByIndex(0).appTag);
    }

    [Fact]
    public void AnIconCountsAsPlayingOnlyWhileItsSequencePlays()
    {
        Start();
        Engine.Output(() => Run(() => Icons() == 2));
        List<PromoIconCopy> shown = CrossManager.instance.GetIconCopiesForCurrentLanguage();
        // Nothing plays before a sequence is started.
        Assert.False(PromoAnimationBehaviour.isAnyIconAnimationPlaying);
        shown[0].animationController.PlayAnimationSequence();
        // A frame is run before the check, for the sequence to begin.
        EngineLoop.Frame();
        Assert.True(PromoAnimationBehaviour.isAnyIconAnimationPlaying);
        // Stopping clears the flag at once, with no frame in between.
        shown[0].animationController.StopAnimationSequence();
        Assert.False(PromoAnimationBehaviour.isAnyIconAnimationPlaying);
    }

    [Fact]
    public void AClipWhoseAnimationIsDestroyedWhilePlayingStopsPlaying()
    {
        Engine.Fresh();
        var go = new GameObject("Clip");
        var anim = go.AddComponent<Animation>();
        // The clip lasts 5 s, so only the destroyed Animation, half a second in, can make
        // isPlaying turn false.
        anim.AddClip(new AnimationClip { length = 5f }, "intro");
        var clip = new PromoAnimationClip(anim, "intro");
        // AdaptToScreenSize serves here as a component to run the coroutine on.
        go.AddComponent<AdaptToScreenSize>().StartCoroutine(clip.PlayAsync());
        EngineLoop.Frame();
        UnityEngine.Object.Destroy(anim);
        EngineLoop.RunSeconds(0.5f);
        Assert.False(clip.isPlaying);
    }

    [Fact]
    public void ABannerContainerScaledInTheSceneIsSizedByItsParentsScaleAlone()
    {
        Engine.Fresh();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var banner = new GameObject("Banner");
        // The banner is scaled 2 and the container 3 inside it, yet the expected world scale
        // ignores both, so the container's own scale must be replaced.
        banner.transform.localScale = new Vector3(2, 2, 2);
        var container = new GameObject("Container");
        container.transform.SetParent(banner.transform, false);
        container.transform.localScale = new Vector3(3, 3, 3);
        var behaviour = banner.AddComponent<DefaultBannerBehaviour>();
        behaviour.containerTr = container.transform;
        behaviour.closeComp = banner.AddComponent<CloseUIView>();
        behaviour.lockScreenResizer = new GameObject("Lock").AddComponent<AdaptToScreenSize>();
        // One frame lets the behaviour size the container.
        EngineLoop.Frame();
        // In landscape the banner's world scale is the camera's size over 768.
        Assert.Equal(Camera.main.orthographicSize / 768, container.transform.lossyScale.x, 5);
    }

    [Fact]
    public void RemovingAllActiveIconsDestroysTheShownCopiesAndKeepsTheOriginals()
    {
        Start();
        Engine.Output(() => Run(() => Icons() == 2));
        List<PromoIconCopy> shown = CrossManager.instance.GetIconCopiesForCurrentLanguage();
        // Shown copies follow the app order, sunny then moony.
        Assert.Equal(new[] { "sunny", "moony" }, shown.Select(icon => icon.appTag));
        // A shown icon plays its intro, then its background, as the main scene's promo windows ask.
        Assert.True(shown[0].animationController.PlayAnimationSequence());
        EngineLoop.Frame();
        Assert.True(shown[0].animationController.isPlaying);
        Animation clips = shown[0].GetComponentInChildren<Animation>();
        Assert.True(clips.IsPlaying("intro"));
        // The background follows after the random switch delay (at most 1.5 s).
        for (int i = 0; i < 150 && !clips.IsPlaying("background"); i++) EngineLoop.Frame();
        Assert.True(clips.IsPlaying("background"));

        // The copies are destroyed after a frame, yet the count stays 2 and index 1 still names
        // moony, since the originals are kept.
        CrossManager.instance.RemoveAllActiveIcons();
        EngineLoop.Frame();
        // A destroyed Unity object compares equal to null through its == operator, so each copy is
        // checked with == null.
        Assert.All(shown, icon => Assert.True(icon == null));
        Assert.Equal(2, Icons());
        Assert.Equal("moony", CrossManager.instance.GetIconCopyByIndex(1).appTag);
    }

    [Fact]
    public void TheAppLinkButtonOpensTheStorePageOfAnAppNotInstalledAndItsReturnIsReported()
    {
        Start();
        string log = Engine.Output(() =>
        {
            // Waits until the app-id list has sunny's entry for the current platform.
            Run(() => AppsIdentifiersContoller.instance.HasCurrentPlatformEntry("sunny"));
            new GameObject("InputMT").AddComponent<InputMT>();
            var link = new GameObject("SunnyLink");
            link.AddComponent<BoxCollider>();
            var button = link.AddComponent<OpenAppLinkButton>();
            button.appKey = "sunny";
            // With the parental gate off, a single tap goes straight to the link.
            button.widgetSettings.parentalGate = false;
            EngineLoop.Frame();
            // The touch lands on the screen point of the world origin, where the new link object
            // sits.
            Input.SetTouch(0, Camera.main.WorldToScreenPoint(Vector3.zero));
            EngineLoop.Frame();
            Input.ReleaseTouch(0);
            EngineLoop.RunSeconds(1f);
            // A pause and resume stand for leaving for the store and coming back, which yields the
            // comeBackStore line.
            EngineLoop.Pause(true);
            EngineLoop.Pause(false);
        });
        Assert.Contains("Application.OpenURL: market://details?id=com.bridetia.sunny", log);
        Assert.Contains("{action=openStore, app=sunny, tag=sunny}", log);
        Assert.Contains("{action=comeBackStore, app=sunny, tag=sunny}", log);
    }

    [Fact]
    public void AfterAPurchaseTheBannerOfAnAppNotInstalledShowsOnceAndItsCloseButtonClosesIt()
    {
        Start();
        PromoBannerCopy banner = null;
        var log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        try
        {
            // The loader readies the first listed banner at start; the purchase comes while it loads.
            Run(() => CrossManager.instance.initialized);
            CrossManager.instance.RegisterInappPurchase("numbers");
            // The || keeps the first copy once found, because a second GetInappBannerCopy gives
            // null, as asserted below.
            Storage.RunUntil(() => banner != null || (banner = CrossManager.instance.GetInappBannerCopy()) != null);
            EngineLoop.Frame();
        }
        finally { Console.SetOut(old); }
        Assert.Equal("moony-banner-en", banner.name);
        Assert.Same(GameObject.Find("UIContainer").transform, banner.transform.parent);
        Assert.Contains("{action=buy, product=numbers}", log.ToString());
        Assert.Contains("{tag=moony, timer=", log.ToString());
        // The banner is given only once: a later request gets null and the in-app banner is
        // disabled.
        Assert.Null(CrossManager.instance.GetInappBannerCopy());
        Assert.False(CrossManager.instance.isInappBannerEnabled);

        new GameObject("InputMT").AddComponent<InputMT>();
        // The listener records each closed view mode and is removed in finally, so it never
        // outlives the test.
        var closed = new List<MageAppUIViewMode>();
        Callback<MageAppUIViewMode> listener = closed.Add;
        Messenger.AddListener("MageAppUIViewEvent.AfterCloseUIView", listener);
        try
        {
            // Taps at the screen point of the banner's close button.
            Input.SetTouch(0, Camera.main.WorldToScreenPoint(banner.GetComponentInChildren<PromoBannerCloseBtn>().transform.position));
            EngineLoop.Frame();
            Input.ReleaseTouch(0);
            EngineLoop.RunSeconds(1f);
        }
        finally { Messenger.RemoveListener("MageAppUIViewEvent.AfterCloseUIView", listener); }
        Assert.True(banner == null);
        Assert.Equal(new[] { MageAppUIViewMode.CrossPromotionView }, closed);
    }

    [Fact]
    public void TheShellSortsItsConfigsBundlesAndDownloadsTheOneNotDownloaded()
    {
        Start();
        string log = Engine.Output(() =>
        {
            new GameObject("Tester").AddComponent<Tester>();
            // Tester starts the shell; the wait ends when one bundle is listed as downloaded.
            Storage.RunUntil(() => ShellManager.Downloaded != null && ShellManager.Downloaded.Count == 1);
        });
        Assert.Contains("Not cached AssetBundles:\nThis bundles is not downloaded. Loading will start from web.\n   menus/mainmenu.unity3d", log);
        Assert.Contains("Bundle Name: \"mainmenu.unity3d\" is dowloaded. It contains next Assets:\n   mainmenu.json", log);
        Assert.Empty(ShellManager.NotDownloaded);
        Assert.Empty(ShellManager.New);
        // The downloaded bundle is cached under the hash given in the 1.0.0 config.
        Assert.True(Caching.IsVersionCached("mainmenu.unity3d", Hash128.Parse("5d41402abc4b2a76b9719d911017c592")));

        // The remote settings move the app to the config of 1.0.1: the same menu bundle and a new one.
        string next = Path.Combine(_storage.Objects, "shell/std/game/1.0.1/release/config.json");
        Directory.CreateDirectory(Path.GetDirectoryName(next));
        // The 1.0.0 config is copied with an extra.unity3d entry added by text replacement before
        // the array's end, which relies on the file's exact layout.
        File.WriteAllText(next, File.ReadAllText(Path.Combine(_storage.Objects, "shell/std/game/1.0.0/release/config.json"))
            .Replace("}\n  ]", "},\n    { \"Name\": \"extra.unity3d\", \"Subpath\": \"menus\", \"Hash\": \"0123456789abcdef0123456789abcdef\", \"CRC\": 0 }\n  ]"));
        var settings = JObject.Parse(File.ReadAllText(RemoteSettings.filePath));
        // The compatible shell version, under its store-tagged key, now names 1.0.1.
        settings[new RennoviaAnalyticsKey("shell", "compatibleVersion").SetStore().ToString()] = "1.0.1";
        File.WriteAllText(RemoteSettings.filePath, settings.ToString());
        // ForceUpdate makes the engine read the edited settings at once.
        RemoteSettings.ForceUpdate();
        Engine.Output(() => Storage.RunUntil(() => ShellManager.All.Count == 2));
        // mainmenu keeps its hash and stays downloaded and cached; only extra is new and not
        // downloaded.
        Assert.Equal(new[] { "mainmenu.unity3d" }, ShellManager.Downloaded.Select(b => b.Name));
        Assert.Equal(new[] { "extra.unity3d" }, ShellManager.NotDownloaded.Select(b => b.Name));
        Assert.Equal(new[] { "extra.unity3d" }, ShellManager.New.Select(b => b.Name));
        Assert.True(Caching.IsVersionCached("mainmenu.unity3d", Hash128.Parse("5d41402abc4b2a76b9719d911017c592")));
    }

    [Fact]
    public void AfterALanguageChangeTheOtherLanguagesIconsAreUnloadedAndComeBackWithIt()
    {
        // Load delay 1 and delete delay 2, so 2.5 s after the change lies past the delete.
        Start(3, (CPRemoteSettings.langLoadingDelaysKey, "load=1, delete=2"));
        Engine.Output(() => Run(() => Icons() == 2));
        PromoIconCopy shown = CrossManager.instance.GetIconCopyByIndex(0);

        AppState.instance.currentLang = MageAppUILang.ru;
        CrossManager.instance.ChangedLanguage();
        Engine.Output(() => EngineLoop.RunSeconds(2.5f));
        // The English icons are unloaded: none counted, the shown copy destroyed, the original
        // gone from the scene.
        Assert.Equal(0, Icons());
        Assert.True(shown == null);
        Assert.Null(GameObject.Find("sunny-ico-en"));

        // Switching back to English loads both icons again.
        AppState.instance.currentLang = MageAppUILang.en;
        CrossManager.instance.ChangedLanguage();
        Engine.Output(() => Storage.RunUntil(() => Icons() == 2));
    }
}

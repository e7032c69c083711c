/*
 * Drives a pushed notification from opening to its banner scene and back. Started resets the
 * engine and push state, registers a logo scene at index 0 and a banner scene at index 1, adds the
 * push controller and runs engine time until its start-up wait is over. A notification is then
 * opened with OneSignal.OpenNotification, carrying a bundle ID and, when given, a banner URL
 * served by a local StorageServer. FramesUntilScene pumps frames against a real-time clock until
 * the banner scene becomes active. Each test then checks the state lines captured in the log, the
 * static PushNotificationState and the active scene index.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using OneSignalPush;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalteRex.Services.Push;

/// <summary>Push notifications opened by the user: the banner downloaded and shown in the push-banner scene.</summary>
public class PushTests
{
    /// <summary>The push controller of the logo scene, started (its init waits a second), and the banner scene as example/ builds it.</summary>
    static void Started()
    {
        // PushNotificationState is static and the asserts read it directly, so it is cleared along
        // with the engine before anything else is built.
        Engine.Fresh();
        PushNotificationState.ClearData();
        EngineLoop.RegisterScene(0, "Logo", () => new GameObject("LogoMarker"));
        // The banner scene's camera sits at z = -10 with InputMT for touches. The Banner renderer
        // gets its texture from MagePushGetTexure. The open and close buttons are colliders placed
        // in world units: a tap at (0, -350) lands in the open button's 400x120 box centred there.
        EngineLoop.RegisterScene(1, "PushBanner", () =>
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0, 0, -10);
            cam.AddComponent<Camera>();
            cam.AddComponent<MagePushAdaptiveSize>();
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
            // The close button holds a reference to the open button's component, which is added in
            // the same expression, so the link exists before the scene's first frame.
            close.AddComponent<MagePushCloseButton>().openButton = open.AddComponent<MagePushOpenButton>();
        });
        new GameObject("OneSignalPushController").AddComponent<OneSignalPushController>();
        // 1.2 s of engine time leaves a 0.2 s margin past the controller's one-second wait, so the
        // notification opened next finds it initialised.
        EngineLoop.RunSeconds(1.2f);
    }

    /// <summary>Frames until the scene of that index is shown, for at most the given real time (the download takes real time).</summary>
    static bool FramesUntilScene(int index, int milliseconds = 5000)
    {
        // Time is taken from a Stopwatch rather than the engine because the download advances in
        // real time. The 2 ms sleep between frames gives it room; with the default 5000 ms that is
        // at most about 2500 frames.
        var clock = Stopwatch.StartNew();
        while (SceneManager.GetActiveScene().buildIndex != index && clock.ElapsedMilliseconds < milliseconds)
        {
            EngineLoop.Frame();
            Thread.Sleep(2);
        }
        // Whether the loop ended on the scene or on the timeout, 0.2 s more of frames lets the
        // scene's components run their first updates before the caller inspects them. The result
        // is read after those frames.
        EngineLoop.RunSeconds(0.2f);
        return SceneManager.GetActiveScene().buildIndex == index;
    }

    /// <summary>The pushed banner: a blank 96x64 picture on the storage stand-in.</summary>
    static string BannerUrl(StorageServer server, string name = "banner.png") { return server.Url + "AUTH_game/push/" + name; }

    /// <summary>
    /// bundleID is always "org.example.pushed". The banner key is added only for a non-null URL, so
    /// Payload(null) gives data with no banner entry at all rather than a null value.
    /// </summary>
    static OSNotificationPayload Payload(string banner)
    {
        var data = new Dictionary<string, object> { { "bundleID", "org.example.pushed" } };
        if (banner != null) data["banner"] = banner;
        return new OSNotificationPayload { title = "New game", body = "Try it", additionalData = data };
    }

    /// <summary>A notification whose banner the storage stand-in serves, opened until its banner scene shows.</summary>
    static void BannerShown()
    {
        Started();
        // The server is disposed when the using block ends, after the banner scene is confirmed,
        // so the download has finished by then.
        using (var server = new StorageServer(StorageServer.DataFolder))
        {
            OneSignal.OpenNotification(Payload(BannerUrl(server)));
            Assert.True(FramesUntilScene(1));
        }
    }

    [Fact]
    public void NotificationWithoutPictureIsReportedAndOpensNothing()
    {
        Started();
        string log = Engine.Output(() =>
        {
            OneSignal.OpenNotification(Payload(null));
            EngineLoop.RunSeconds(0.5f);
        });

        Assert.Contains("{bundleID=org.example.pushed, state=push_opened}", log);
        // With no banner key the controller reports banner_path_is_null after push_opened.
        // Contains does not check the order of the two lines, only that both appear.
        Assert.Contains("{bundleID=org.example.pushed, state=banner_path_is_null}", log);
        Assert.DoesNotContain("Exception", log);
        Assert.NotEqual(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void BannerOfTheNotificationOpensInTheBannerSceneAndItsOpenButtonShowsTheStorePageBehindTheGate()
    {
        BannerShown();
        // The material's texture must be the very object held in PushNotificationState.banner. The
        // size and pixel checks tie it to the served 96x64 picture.
        var texture = (Texture2D)GameObject.Find("Banner").GetComponent<Renderer>().sharedMaterial.mainTexture;
        Assert.Same(PushNotificationState.banner, texture);
        Assert.Equal(96, texture.width);
        Assert.Equal(64, texture.height);
        Assert.Equal(1f, texture.GetPixel(10, 10).r);
        // appID comes from the payload's bundleID. It is emptied once the store page has been
        // opened, as the last assert of this test shows.
        Assert.Equal("org.example.pushed", PushNotificationState.appID);

        string log = Engine.Output(() =>
        {
            // The tap converts the open button's world centre to screen pixels. The swipe from
            // (360, 540) to (360, 230) is given directly in screen pixels. The store URL is
            // expected only after both.
            ViewTests.Tap(TouchTests.At(0f, -350f));
            ViewTests.Swipe2(new Vector2(360f, 540f), new Vector2(360f, 230f));
            EngineLoop.RunSeconds(0.5f);
        });
        Assert.Contains("{bundleID=org.example.pushed, state=banner_open}", log);
        // Only the start of the URL is fixed; whatever follows referrer= is not checked. The flow
        // ends back in scene 0.
        Assert.StartsWith("market://details?id=org.example.pushed&referrer=", Application.lastOpenedUrl);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(string.Empty, PushNotificationState.appID);
    }

    [Fact]
    public void EscapeOnTheBannerClosesItBackThroughTheLogoScene()
    {
        BannerShown();
        string log = Engine.Output(() =>
        {
            // Key holds Escape for one frame and then runs 0.1 s; the extra 0.5 s lets the return
            // through the logo scene complete.
            TouchTests.Key(KeyCode.Escape);
            EngineLoop.RunSeconds(0.5f);
        });

        Assert.Contains("{bundleID=org.example.pushed, state=banner_close}", log);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void BannerThatFailsToDownloadIsReportedAndOpensNothing()
    {
        Started();
        string log;
        using (var server = new StorageServer(StorageServer.DataFolder))
        {
            log = Engine.Output(() =>
            {
                OneSignal.OpenNotification(Payload(BannerUrl(server, "missing.png")));
                // The result is ignored because the scene is expected never to appear. The 1500 ms
                // wait only gives the failing download time to be reported.
                FramesUntilScene(1, 1500);
            });
        }

        Assert.Contains("{bundleID=org.example.pushed, state=banner_is_null}", log);
        Assert.NotEqual(1, SceneManager.GetActiveScene().buildIndex);
        // A failed download leaves the banner as Texture2D.blackTexture, not null.
        Assert.Same(Texture2D.blackTexture, PushNotificationState.banner);
    }
}

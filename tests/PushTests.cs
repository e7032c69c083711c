using System.Collections.Generic;
using OneSignalPush;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalteRex.Services.Push;

/// <summary>Push notifications opened by the user: the banner downloaded and shown in the push-banner scene.</summary>
public class PushTests
{
    /// <summary>The push controller of the logo scene, started (its init waits a second), and a banner scene.</summary>
    static void Started()
    {
        Engine.Fresh();
        PushNotificationState.ClearData();
        EngineLoop.RegisterScene(1, "PushBanner", () => new GameObject("BannerMarker"));
        new GameObject("OneSignalPushController").AddComponent<OneSignalPushController>();
        EngineLoop.RunSeconds(1.2f);
    }

    static OSNotificationPayload Payload(string banner)
    {
        var data = new Dictionary<string, object> { { "bundleID", "org.example.pushed" } };
        if (banner != null) data["banner"] = banner;
        return new OSNotificationPayload { title = "New game", body = "Try it", additionalData = data };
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
        Assert.Contains("{bundleID=org.example.pushed, state=banner_path_is_null}", log);
        Assert.DoesNotContain("Exception", log);
        Assert.NotEqual(1, SceneManager.GetActiveScene().buildIndex);
    }
}

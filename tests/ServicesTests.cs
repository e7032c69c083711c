/*
 * Checks the analytics counters kept in persistent data across simulated restarts, and that the
 * ads bridge tolerates its calls off Android. Count counts literal occurrences of a part by
 * escaping it before matching.
 */
using System.Text.RegularExpressions;
using RENNOVIA.Services.Analytics;
using UnityEngine;
using Xunit;

/// <summary>The analytics counters kept across starts, and the ads bridge off Android.</summary>
public class ServicesTests
{
    static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    [Fact]
    public void LaunchCountGrowsAcrossStartsAndTheGraphicsApiEventIsSentOnce()
    {
        Engine.Fresh();
        string data = Application.persistentDataPath;
        string first = Engine.Output(() =>
        {
            // The first analytics object counts launch 1 and sends the graphics-API event.
            new GameObject("RennoviaSomeAnalytics").AddComponent<RennoviaSomeAnalytics>();
            EngineLoop.Frame();
            // The logo scene opened again brings a second copy: it goes, and counts no launch.
            new GameObject("RennoviaSomeAnalytics").AddComponent<RennoviaSomeAnalytics>();
            EngineLoop.Frame();
        });
        Assert.Equal(1, RennoviaSomeAnalytics.GameLaunchCount);
        int firstLaunch = RennoviaSomeAnalytics.FirstLaunch;

        // Reset simulates a restart; restoring persistentDataPath lets the second start read the
        // counters stored by the first.
        EngineLoop.Reset();
        Application.persistentDataPath = data;
        string second = Engine.Output(() =>
        {
            new GameObject("RennoviaSomeAnalytics").AddComponent<RennoviaSomeAnalytics>();
            EngineLoop.Frame();
        });

        Assert.Equal(2, RennoviaSomeAnalytics.GameLaunchCount);
        Assert.Equal(firstLaunch, RennoviaSomeAnalytics.FirstLaunch);
        Assert.Equal(1, Count(first, "Analytics.CustomEvent exp_rnv_all_ot_graphicsAPI {graphics_api=Null}"));
        // The second start raises the launch count to 2 and keeps FirstLaunch, but does not send
        // the graphics-API event again.
        Assert.Equal(0, Count(second, "graphicsAPI"));
    }

    [Fact]
    public void AdsCallsOffAndroidLeaveTheGameRunning()
    {
        Engine.Fresh();
        var ads = new GameObject("AndroidCallUnity").AddComponent<YAdsController>();
        string log = Engine.Output(() =>
        {
            EngineLoop.Frame();
            YAdsController.ShowFeedback();
            YAdsController.ShowInsert(1, "level");
            YAdsController.HideFeedback();
            YAdsController.Exit();
            EngineLoop.RunSeconds(0.5f);
        });

        // Each ads call only logs on this platform; the object is still there after Exit.
        Assert.Contains("Banner未显示", log);
        Assert.DoesNotContain("Exception", log);
        Assert.True(ads != null);
    }
}

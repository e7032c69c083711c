using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: opens scene 0 as Unity would and runs the frame loop, printing what the game logs.
/// An optional input file gives what the device would, one line each: `tap X Y`, `drag X1 Y1 X2 Y2`,
/// `drag2 X1 Y1 X2 Y2` (two fingers side by side), `key NAME`, `wait SECONDS` (screen points in pixels from the
/// bottom left), `pause SECONDS` (the app in the background that long, its frames stopped), `push [URL]` (the user opens a push notification whose banner is that URL, or that path on the
/// storage stand-in; without one, a notification with no picture).
/// The storage server stand-in serves StorageServer/data and the remote settings point the game at it;
/// GAME_SYSTEM_LANGUAGE (a SystemLanguage name, e.g. Russian) is the device's language, GAME_SCREEN (WxH, e.g. 768x1024)
/// its screen in pixels (1024x768 if unset).
/// </summary>
static class Program
{
    const float FrameTime = 1f / 60f;
    const int DragFrames = 10;
    const float FingerGap = 60f;

    static int Main(string[] args)
    {
        string[] input = args.Length > 0 ? File.ReadAllLines(args[0]) : new[] { "wait 7" };
        SystemLanguage language;
        if (Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), out language)) Application.systemLanguage = language;
        string[] screen = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "").Split('x');
        int width, height;
        if (screen.Length == 2 && int.TryParse(screen[0], out width) && int.TryParse(screen[1], out height)) { Screen.width = width; Screen.height = height; }
        using var storage = new StorageServer(StorageServer.DataFolder);
        PointRemoteSettingsAt(storage.Url);
        Scenes.Register();
        SceneManager.sceneLoaded += (scene, mode) =>
            Console.WriteLine("[{0:0.00}s] scene {1} '{2}' loaded", Time.time, scene.buildIndex, scene.name);
        EngineLoop.LoadSceneNow(Scenes.Logo);
        foreach (string raw in input)
        {
            string[] words = raw.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Func<int, float> n = i => float.Parse(words[i + 1], CultureInfo.InvariantCulture);
            KeyCode key;
            int needed;
            if (WordsNeeded.TryGetValue(words[0], out needed) && words.Length <= needed) words = new[] { "" };
            if (words[0] != "wait") Console.WriteLine("[{0:0.00}s] input: {1}", Time.time, raw.Trim());
            switch (words[0])
            {
                case "wait":
                    Run(n(0));
                    break;
                case "tap":
                    Touch(new Vector2(n(0), n(1)), new Vector2(n(0), n(1)), 0);
                    break;
                case "drag":
                    Touch(new Vector2(n(0), n(1)), new Vector2(n(2), n(3)), DragFrames);
                    break;
                case "drag2":
                    Touch(new Vector2(n(0), n(1)), new Vector2(n(2), n(3)), DragFrames, 2);
                    break;
                case "key" when Enum.TryParse(words[1], out key):
                    Input.SetKey(key, true);
                    EngineLoop.Frame(FrameTime);
                    Input.SetKey(key, false);
                    EngineLoop.Frame(FrameTime);
                    break;
                case "pause":
                    EngineLoop.Pause(true);
                    Clock.Stop();
                    Thread.Sleep(TimeSpan.FromSeconds(n(0)));
                    Clock.Start();
                    EngineLoop.Pause(false);
                    break;
                case "push":
                    string url = words.Length < 2 ? null : words[1].StartsWith("/") ? storage.Url + words[1].TrimStart('/') : words[1];
                    OneSignalPush.OneSignal.OpenNotification(Push(url));
                    break;
                default:
                    Console.Error.WriteLine("unknown input line: " + raw);
                    return 2;
            }
        }
        EngineLoop.Quit();
        return 0;
    }

    static readonly Stopwatch Clock = Stopwatch.StartNew();

    /// <summary>Runs frames for that many seconds, no faster than real time (downloads take real time).</summary>
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 1e-5f; t += FrameTime)
        {
            EngineLoop.Frame(FrameTime);
            double ahead = Time.time - Clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }

    /// <summary>The remote settings of this run: those of the settings file, with ovhUrl and ovhAcc naming the storage stand-in and the versions of what it holds.</summary>
    static void PointRemoteSettingsAt(string url)
    {
        string file = RemoteSettings.filePath;
        JObject values = new JObject();
        // As the stand-in reads it, a broken file gives no keys.
        try { if (File.Exists(file)) values = JObject.Parse(File.ReadAllText(file)); }
        catch (Newtonsoft.Json.JsonException) { }
        values[new RennoviaAnalyticsKey("ss", "ovhUrl").SetStore().ToString()] = url;
        values[new RennoviaAnalyticsKey("ss", "ovhAcc").SetStore().ToString()] = "game";
        Promo.NameVersions(values);
        string run = Path.Combine(Application.persistentDataPath, "remote-settings-run.json");
        File.WriteAllText(run, values.ToString());
        RemoteSettings.filePath = run;
    }

    /// <summary>A notification of another app, with the banner URL among its data when there is one.</summary>
    static OneSignalPush.OSNotificationPayload Push(string bannerUrl)
    {
        var data = new Dictionary<string, object> { { "bundleID", "org.example.pushed" } };
        if (bannerUrl != null) data["banner"] = bannerUrl;
        return new OneSignalPush.OSNotificationPayload { title = "New game", body = "Try our new game", additionalData = data };
    }

    /// <summary>How many words each known input line needs after its name.</summary>
    static readonly Dictionary<string, int> WordsNeeded = new Dictionary<string, int> { { "wait", 1 }, { "tap", 2 }, { "drag", 4 }, { "drag2", 4 }, { "key", 1 }, { "pause", 1 } };

    /// <summary>Fingers down at from, moved to to over the given frames, then lifted.</summary>
    static void Touch(Vector2 from, Vector2 to, int moves, int fingers = 1)
    {
        Fingers(from, fingers);
        EngineLoop.Frame(FrameTime);
        for (int i = 1; i <= moves; i++)
        {
            Fingers(Vector2.Lerp(from, to, (float)i / moves), fingers);
            EngineLoop.Frame(FrameTime);
        }
        for (int f = 0; f < fingers; f++) Input.ReleaseTouch(f);
        EngineLoop.Frame(FrameTime);
    }

    /// <summary>The fingers side by side from the point; the mouse position follows the first, as a touch device reports it.</summary>
    static void Fingers(Vector2 at, int fingers)
    {
        for (int f = 0; f < fingers; f++) Input.SetTouch(f, at + new Vector2(f * FingerGap, 0));
        Input.SetMousePosition(at);
    }
}

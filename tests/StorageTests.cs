using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using OVH.StorageServices;
using RENNOVIA.FileStorage;
using RESTClient;
using UnityEngine;
using Xunit;

/// <summary>
/// The storage server stand-in on a copy of its data folder, with the game's remote settings
/// (ovhUrl, ovhAcc) pointing at it, for the length of a test.
/// </summary>
sealed class Storage : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", "storage-" + Guid.NewGuid().ToString("N"));
    readonly StorageServer _server;

    // The test runs its frames on a pool thread that sleeps between them; on a 2-core machine the pool
    // (2 threads at least) is then short of threads for the exchanges, which stall ~0.5 s each time.
    static Storage()
    {
        System.Threading.ThreadPool.GetMinThreads(out int workers, out int io);
        System.Threading.ThreadPool.SetMinThreads(Math.Max(workers, 8), io);
    }

    public Storage()
    {
        foreach (string file in Directory.GetFiles(StorageServer.DataFolder, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(Folder, Path.GetRelativePath(StorageServer.DataFolder, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Directory.CreateDirectory(Folder);
        _server = new StorageServer(Folder);
        string settings = Path.Combine(Folder, "remote-settings.json");
        File.WriteAllText(settings, Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { new RennoviaAnalyticsKey("ss", "ovhUrl").SetStore().ToString(), _server.Url },
            { new RennoviaAnalyticsKey("ss", "ovhAcc").SetStore().ToString(), "game" },
        }));
        RemoteSettings.filePath = settings;
    }

    /// <summary>Where the game's objects are kept in the folder.</summary>
    public string Objects { get { return Path.Combine(Folder, "AUTH_game", "U3D"); } }

    /// <summary>Runs frames until done says so (the exchanges run in real time).</summary>
    public static void RunUntil(Func<bool> done, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(2);
        }
        Assert.True(done(), "timed out");
    }

    public void Dispose()
    {
        _server.Dispose();
        RemoteSettings.filePath = null;
    }
}

public class StorageTests
{
    [Fact]
    public void AUrlOfSeveralPathSegmentsPartsEachByOneSlash()
    {
        Assert.Equal("http://127.0.0.1/v1/AUTH_game/U3D?format=json",
            UrlHelper.BuildQuery("http://127.0.0.1/", "?format=json", "v1", "AUTH_game/", "U3D"));
    }

    [Fact]
    public void DownloadIsRetriedUpToItsAttempts()
    {
        Engine.Fresh();
        using (var storage = new Storage())
        {
            File.WriteAllText(Path.Combine(storage.Objects, "broken"), "not a bundle");
            StorageService service = StorageServiceClient.Create().GetBlobService();
            Func<string, Func<RestRequest>> factory = path => () => service.GetAssetBundleRequest(path, new Hash128(), 0);

            var failing = new DownloadingProgress(factory("broken")(), null, factory("broken"), 3);
            var failingCalls = new List<int>();
            failing.OnComplited += p => failingCalls.Add(p.Attempts);

            Storage.RunUntil(() => failing.isDone);
            Assert.Equal(new[] { 2, 1, 0 }, failingCalls);
            Assert.Null(failing.result);
        }
    }
}

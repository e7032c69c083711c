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
    [Serializable]
    public class Note
    {
        public string text;
        public int count;
    }

    [Fact]
    public void StorageClientPutsGetsAndDeletesObjectsOnTheServer()
    {
        Engine.Fresh();
        using (var storage = new Storage())
        {
            StorageService service = StorageServiceClient.Create().GetBlobService();
            var answers = new List<Response>();
            IRestResponse<Note> json = null;
            IRestResponse<byte[]> bytes = null;

            service.PutTextBlob(r => answers.Add(r), "{\"text\":\"hi\",\"count\":3}", "notes", "tmp/note.json", "application/json");
            Storage.RunUntil(() => answers.Count == 1);
            Assert.Equal(201, answers[0].StatusCode);
            Assert.Equal("{\"text\":\"hi\",\"count\":3}", File.ReadAllText(Path.Combine(storage.Objects, "notes", "note.json")));

            service.GetTextBlob(r => answers.Add(r), "notes/note.json");
            service.GetJsonBlob<Note>(r => json = r, "notes/note.json");
            service.GetBlob(r => bytes = r, "/notes/note.json");
            Storage.RunUntil(() => answers.Count == 2 && json != null && bytes != null);
            Assert.Equal("{\"text\":\"hi\",\"count\":3}", answers[1].Content);
            Assert.Equal(3, json.Data.count);
            Assert.Equal("hi", json.Data.text);
            Assert.Equal(Encoding.UTF8.GetBytes("{\"text\":\"hi\",\"count\":3}"), bytes.Data);

            service.DeleteBlob(r => answers.Add(r), "notes", "note.json");
            Storage.RunUntil(() => answers.Count == 3);
            Assert.Equal(204, answers[2].StatusCode);
            Assert.False(File.Exists(Path.Combine(storage.Objects, "notes", "note.json")));

            service.GetTextBlob(r => answers.Add(r), "notes/note.json");
            Storage.RunUntil(() => answers.Count == 4);
            Assert.True(answers[3].IsError);
            Assert.Equal(404, answers[3].StatusCode);
        }
    }

    [Fact]
    public void DownloadIsRetriedUpToItsAttemptsButNotAfterA404()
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
            var missing = new DownloadingProgress(factory("missing")(), null, factory("missing"), 3);
            var missingCalls = new List<int>();
            missing.OnComplited += p => missingCalls.Add(p.Attempts);

            Storage.RunUntil(() => failing.isDone && missing.isDone);
            Assert.Equal(new[] { 2, 1, 0 }, failingCalls);
            Assert.Null(failing.result);
            Assert.Equal(new[] { 0 }, missingCalls);
            Assert.Equal(404, missing.responseCode);
        }
    }
}

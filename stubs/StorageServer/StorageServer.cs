// Stand-in for the object-storage server (OVH Object Storage, OpenStack Swift): a small HTTP server on
// 127.0.0.1, on a free port, serving a folder by path: GET gives a stored file (404 when there is
// none), as the game only reads from its storage.
// The folder beside this file (data/) holds what the game's storage has; it is copied to the
// output as StorageServer/data.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public sealed class StorageServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    readonly string _root;

    /// <summary>Starts serving folder; Url is the server's base ("http://127.0.0.1:PORT/").</summary>
    public StorageServer(string folder)
    {
        _root = Path.GetFullPath(folder);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(Serve);
    }

    public string Url { get; private set; }

    /// <summary>The data/ folder as copied beside the running program.</summary>
    public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "StorageServer", "data"); } }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
            try { Answer(context); }
            catch (IOException) { context.Response.StatusCode = 500; }
            finally { context.Response.Close(); }
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        string file = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
        if (!file.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            response.StatusCode = 400;
            return;
        }
        if (context.Request.HttpMethod != "GET") { response.StatusCode = 405; return; }
        if (!File.Exists(file)) { response.StatusCode = 404; return; }
        byte[] body = File.ReadAllBytes(file);
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    public void Dispose()
    {
        if (_listener.IsListening) _listener.Stop();
        _listener.Close();
    }
}

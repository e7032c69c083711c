// Stand-in for the Unity engine's UnityEngine.Networking web requests: UnityWebRequest does real
// HTTP through System.Net.Http. The exchange runs in the background; as in Unity, its result is
// taken in on the main thread, at the start of the first frame after it ended, where isDone turns
// true and the operation's completed handlers run. Asset bundles (see AssetBundle.cs for their
// form) requested with a version hash are kept in Caching and read from there, with no HTTP
// exchange, while that version is cached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's class, this stub has no Abort(), timeout or downloadProgress; Dispose is the
    /// only way to stop a request, which then ends as the network error "Request aborted".
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        /// <summary>What the background exchange gives back.</summary>
        sealed class Outcome
        {
            public long status;
            public string reason;
            public byte[] body;
            public string networkError;
            public bool fromCache;
        }

        static readonly HttpClient _http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> _pending = new List<UnityWebRequest>();

        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        Task<Outcome> _exchange;
        UnityWebRequestAsyncOperation _operation;
        bool _disposed;

        static UnityWebRequest()
        {
            // A fresh start of the engine drops the requests in flight: their callers are gone.
            EngineLoop.Resetting += () =>
            {
                foreach (UnityWebRequest request in _pending) request._cancel.Cancel();
                _pending.Clear();
            };
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>The body sent with the request (PUT); its contentType is sent as Content-Type.</summary>
        public UploadHandler uploadHandler { get; set; }

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Unity rejects a null or empty name and any header change after sending; this stub checks
        /// nothing, and a header set after SendWebRequest is stored but never sent, because
        /// Exchange was given a copy of the dictionary.
        /// </summary>
        public void SetRequestHeader(string name, string value) { _headers[name] = value; }

        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (_exchange != null) throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one");
            _operation = new UnityWebRequestAsyncOperation(this);
            _exchange = downloadHandler != null && downloadHandler.CanCompleteFromCache(this)
                ? Task.FromResult(new Outcome { fromCache = true })
                : Exchange(url, method, new Dictionary<string, string>(_headers), uploadHandler, _cancel.Token);
            _pending.Add(this);
            EngineLoop.BeforeFrame -= TakeInFinished;
            EngineLoop.BeforeFrame += TakeInFinished;
            return _operation;
        }

        /// <summary>A request still in flight is stopped; it ends as a network error.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_exchange != null && !isDone) _cancel.Cancel();
            // The download handler is always disposed with its request, and the upload handler
            // never is; Unity's disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose
            // flags have no counterpart here.
            if (downloadHandler != null) downloadHandler.Dispose();
        }

        static async Task<Outcome> Exchange(string url, string method, Dictionary<string, string> headers, UploadHandler upload, CancellationToken cancel)
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (upload != null)
                    {
                        message.Content = new ByteArrayContent(upload.data ?? new byte[0]);
                        if (!string.IsNullOrEmpty(upload.contentType)) headers["Content-Type"] = upload.contentType;
                    }
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // Body headers (Content-*) go with the body; without one they are not sent.
                        if (!header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        else if (message.Content != null) { message.Content.Headers.Remove(header.Key); message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value); }
                    }
                    using (HttpResponseMessage response = await _http.SendAsync(message, cancel).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
                        return new Outcome { status = (long)response.StatusCode, reason = response.ReasonPhrase, body = body };
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return new Outcome { networkError = "Request aborted" };
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException;
                if (socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.TryAgain))
                    return new Outcome { networkError = "Cannot resolve destination host" };
                if (socket != null) return new Outcome { networkError = "Cannot connect to destination host" };
                return new Outcome { networkError = e.Message };
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is UriFormatException || e is NotSupportedException)
            {
                return new Outcome { networkError = "Malformed URL: " + e.Message };
            }
        }

        /// <summary>On the main thread, before a frame: ends every request whose exchange is over.</summary>
        static void TakeInFinished()
        {
            foreach (UnityWebRequest request in _pending.ToList())
            {
                if (!request._exchange.IsCompleted) continue;
                _pending.Remove(request);
                request.End(request._exchange.Result);
            }
            if (_pending.Count == 0) EngineLoop.BeforeFrame -= TakeInFinished;
        }

        void End(Outcome outcome)
        {
            if (outcome.networkError != null)
            {
                isNetworkError = true;
                error = outcome.networkError;
            }
            else if (!outcome.fromCache)
            {
                responseCode = outcome.status;
                // downloadedBytes is set only here, once the whole exchange has ended, whereas
                // Unity's count grows while the body arrives; after a network error it stays 0.
                downloadedBytes = (ulong)outcome.body.LongLength;
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + responseCode + " " + outcome.reason;
                }
            }
            if (downloadHandler != null && !_disposed)
            {
                string handlerError = outcome.fromCache ? downloadHandler.CompleteFromCache(this)
                    : downloadHandler.Receive(this, outcome.body, outcome.networkError == null && !isHttpError);
                if (handlerError != null && error == null) error = handlerError;
            }
            isDone = true;
            try { _operation.InvokeCompleted(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
            doneWhen = () => request.isDone;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] _data;

        public string text { get { return GetText(); } }
        public byte[] data { get { return _data; } }

        protected virtual string GetText()
        {
            return _data == null ? "" : Encoding.UTF8.GetString(_data).TrimStart('\uFEFF');
        }

        /// <summary>Takes the body of a finished exchange; gives an error text if the handler could not use it.</summary>
        internal virtual string Receive(UnityWebRequest request, byte[] body, bool succeeded)
        {
            _data = body;
            return null;
        }

        internal virtual bool CanCompleteFromCache(UnityWebRequest request) { return false; }

        internal virtual string CompleteFromCache(UnityWebRequest request)
        {
            return "Nothing cached for " + request.url;
        }

        public virtual void Dispose() { _data = null; }
    }

    /// <summary>Keeps the body as it arrives.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string _bundleName;
        readonly Hash128 _hash;
        readonly uint _crc;
        AssetBundle _assetBundle;

        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
            : this(new CachedAssetBundle(Caching.BundleName(url), hash), crc)
        {
        }

        /// <summary>Cached under the given name and hash instead of the URL's file name.</summary>
        public DownloadHandlerAssetBundle(CachedAssetBundle cachedBundle, uint crc)
        {
            _bundleName = cachedBundle.name;
            _hash = cachedBundle.hash;
            _crc = crc;
        }

        public AssetBundle assetBundle { get { return _assetBundle; } }

        protected override string GetText() { throw new NotSupportedException("String access is not supported for asset bundles"); }

        internal override bool CanCompleteFromCache(UnityWebRequest request)
        {
            return _hash.isValid && Caching.IsVersionCached(_bundleName, _hash);
        }

        internal override string CompleteFromCache(UnityWebRequest request)
        {
            base.Receive(request, null, true);
            string entry = Caching.EntryFolder(_bundleName, _hash);
            Caching.Touch(entry);
            _assetBundle = AssetBundle.Open(_bundleName, entry);
            return _assetBundle == null ? "The AssetBundle '" + _bundleName + "' could not be opened" : null;
        }

        internal override string Receive(UnityWebRequest request, byte[] body, bool succeeded)
        {
            base.Receive(request, null, succeeded);
            if (!succeeded) return null;
            if (_crc != 0)
            {
                uint calculated = Crc32(body);
                if (calculated != _crc)
                {
                    string mismatch = "CRC Mismatch. Provided " + _crc + ", calculated " + calculated + " from data. Will not load AssetBundle '" + _bundleName + "'";
                    Debug.LogError(mismatch);
                    return mismatch;
                }
            }
            string folder = _hash.isValid ? Caching.EntryFolder(_bundleName, _hash)
                : System.IO.Path.Combine(Application.temporaryCachePath, "AssetBundles", Guid.NewGuid().ToString("N"));
            if (!AssetBundle.Unpack(body, folder, request.url)) return "The data downloaded from " + request.url + " is not an AssetBundle";
            _assetBundle = AssetBundle.Open(_bundleName, folder);
            return _assetBundle == null ? "The AssetBundle '" + _bundleName + "' could not be opened" : null;
        }

        public override void Dispose()
        {
            base.Dispose();
            _assetBundle = null;
        }

        static uint[] _crcTable;

        /// <summary>CRC-32 (IEEE 802.3) of the downloaded file.</summary>
        static uint Crc32(byte[] bytes)
        {
            if (_crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                _crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes) crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle(uri, hash, crc) };
        }

        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return GetAssetBundle(uri, new Hash128(), crc); }

        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return GetAssetBundle(uri, new Hash128(0, 0, 0, version), crc); }

        public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle cachedBundle, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle(cachedBundle, crc) };
        }
    }
}

// Stand-in for the Unity engine's AssetBundle, AssetBundleRequest, Caching and Cache.
//
// A bundle holds assets in the same form as Resources/ (prefab and asset .json files, text files;
// see AssetReader) and is read by the same reader. It is either
//  - a folder of such files (AssetBundle.LoadFromFile on a directory), or
//  - a file, packed one of two ways:
//      a zip archive of such a folder, or
//      a JSON document {"assets": {"<name>": <the content of <name>.json>, "<name>": "<text of <name>.txt>", ...}}
//      (a name may hold "/" for a subfolder).
// A packed file is unpacked into a folder before use: into the cache when it comes through
// UnityWebRequestAssetBundle with a version hash, else into a temporary folder.
// LoadAsset finds an asset by its path in the bundle without extension ("Promo/tag"), or by its
// file name alone anywhere in the bundle ("tag"), exact case first.
//
// The cache (Caching) keeps one folder per bundle name (the file name of its URL) with one
// subfolder per version hash: <temporaryCachePath>/UnityCache/Shared/<name>/<hash>/. A version not
// used for expirationDelay seconds is dropped when the cache is next looked at.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        readonly List<Object> _loadedAssets = new List<Object>();
        string _folder;

        static AssetBundle()
        {
            // A fresh start of the engine is a new app start: no bundle is loaded.
            EngineLoop.Resetting += () => _loaded.Clear();
        }

        AssetBundle(string bundleName, string folder)
        {
            name = bundleName;
            _folder = folder;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (Directory.Exists(path)) return Open(Path.GetFileName(path.TrimEnd('/', '\\')), path);
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string folder = Path.Combine(Application.temporaryCachePath, "AssetBundles", Guid.NewGuid().ToString("N"));
            return Unpack(File.ReadAllBytes(path), folder, path) ? Open(Path.GetFileName(path), folder) : null;
        }

        public static AssetBundle[] GetAllLoadedAssetBundles()
        {
            return _loaded.ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (_folder == null)
            {
                Debug.LogError("The AssetBundle '" + this.name + "' has been unloaded; can not load '" + name + "'");
                return null;
            }
            Object asset = AssetReader.Load(_folder, name, type);
            if (asset == null && Path.HasExtension(name)) asset = AssetReader.Load(_folder, Path.ChangeExtension(name, null), type);
            if (asset == null)
            {
                string shortName = Path.GetFileNameWithoutExtension(name);
                foreach (string path in AssetPaths()
                             .Where(a => string.Equals(Path.GetFileNameWithoutExtension(a), shortName, StringComparison.OrdinalIgnoreCase))
                             .OrderBy(a => Path.GetFileNameWithoutExtension(a) == shortName ? 0 : 1).ThenBy(a => a, StringComparer.Ordinal))
                {
                    asset = AssetReader.Load(_folder, Path.ChangeExtension(path, null), type);
                    if (asset != null) break;
                }
            }
            if (asset != null && !_loadedAssets.Contains(asset)) _loadedAssets.Add(asset);
            return asset;
        }

        /// <summary>The paths of the bundle's assets, lower case, as Unity lists them.</summary>
        public string[] GetAllAssetNames()
        {
            if (_folder == null) return new string[0];
            return AssetPaths().Select(a => a.ToLowerInvariant()).OrderBy(a => a, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Whether the bundle holds an asset of that name (its path in the bundle or its file name, without extension, any case).</summary>
        public bool Contains(string name)
        {
            if (_folder == null || string.IsNullOrEmpty(name)) return false;
            string wanted = Path.ChangeExtension(name, null).Replace('\\', '/');
            return AssetPaths().Select(a => Path.ChangeExtension(a, null))
                .Any(a => string.Equals(a, wanted, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(a), wanted, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The bundle's files, by their path in it (with forward slashes).</summary>
        IEnumerable<string> AssetPaths()
        {
            return Directory.EnumerateFiles(_folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(_folder, f).Replace('\\', '/'));
        }

        /// <summary>Loaded at once; the request is done when the caller next looks (a coroutine yielding it resumes next frame).</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(LoadAsset(name, typeof(T))); }

        /// <summary>The bundle can not be read any more; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in _loadedAssets) DestroyImmediate(asset, true);
            _loadedAssets.Clear();
            _folder = null;
            _loaded.Remove(this);
        }

        /// <summary>The bundle in a folder; null (with Unity's error) while a bundle of that name is loaded.</summary>
        internal static AssetBundle Open(string bundleName, string folder)
        {
            if (_loaded.Any(b => b.name == bundleName))
            {
                Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle(bundleName, folder);
            _loaded.Add(bundle);
            return bundle;
        }

        /// <summary>Writes a packed bundle's files into folder (emptied first); false, with an error logged, if data is no bundle.</summary>
        internal static bool Unpack(byte[] data, string folder, string source)
        {
            try
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
                if (data.Length >= 4 && data[0] == 'P' && data[1] == 'K' && data[2] == 3 && data[3] == 4)
                {
                    using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                        zip.ExtractToDirectory(folder, true);
                    return true;
                }
                var document = AssetReader.Parse(System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF')) as JObject;
                if (document == null || !(document["assets"] is JObject assets)) throw new InvalidDataException("no \"assets\" object");
                string root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;
                foreach (JProperty entry in assets.Properties())
                {
                    string text = entry.Value.Type == JTokenType.String ? (string)entry.Value : entry.Value.ToString(Formatting.Indented);
                    string file = Path.GetFullPath(Path.Combine(folder, entry.Name + (entry.Value.Type == JTokenType.String ? ".txt" : ".json")));
                    if (!file.StartsWith(root, StringComparison.Ordinal)) throw new InvalidDataException("asset name '" + entry.Name + "' leaves the bundle");
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, text);
                }
                return true;
            }
            catch (Exception e) when (e is JsonException || e is InvalidDataException || e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + source + "': " + e.Message);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                return false;
            }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object _asset;

        internal AssetBundleRequest(Object asset) { _asset = asset; }

        public Object asset { get { return _asset; } }
    }

    public struct Cache
    {
        readonly int _handle;

        internal Cache(int handle) { _handle = handle; }

        public bool valid { get { return _handle == 0; } }
        public string path { get { return valid ? Caching.CachePath : ""; } }

        /// <summary>Seconds a version may go unused before it is dropped (Unity's default: 150 days).</summary>
        public int expirationDelay
        {
            get { return valid ? Caching.expirationDelay : 0; }
            set { if (valid) Caching.expirationDelay = value; }
        }
    }

    public static class Caching
    {
        internal static int expirationDelay = 12960000;

        internal static string CachePath
        {
            get
            {
                string path = Path.Combine(Application.temporaryCachePath, "UnityCache", "Shared");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int cacheCount { get { return 1; } }

        public static Cache GetCacheAt(int cacheIndex)
        {
            if (cacheIndex < 0 || cacheIndex >= cacheCount) throw new ArgumentException("Invalid Cache index " + cacheIndex);
            return new Cache(cacheIndex);
        }

        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            if (outCachedVersions == null) throw new ArgumentNullException("outCachedVersions");
            outCachedVersions.Clear();
            string folder = BundleFolder(assetBundleName);
            if (!Directory.Exists(folder)) return;
            foreach (string entry in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                Hash128 hash = Hash128.Parse(Path.GetFileName(entry));
                if (hash.ToString() == Path.GetFileName(entry) && !DropIfExpired(entry)) outCachedVersions.Add(hash);
            }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            string entry = EntryFolder(BundleName(url), hash);
            return Directory.Exists(entry) && !DropIfExpired(entry);
        }

        public static bool ClearAllCachedVersions(string assetBundleName)
        {
            string folder = BundleFolder(assetBundleName);
            if (!Directory.Exists(folder)) return true;
            try
            {
                Directory.Delete(folder, true);
                return true;
            }
            catch (IOException e)
            {
                Debug.LogError("Caching: can not clear " + assetBundleName + ": " + e.Message);
                return false;
            }
        }

        /// <summary>The name a bundle is cached under: the last segment of its URL, without query.</summary>
        internal static string BundleName(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            int query = url.IndexOfAny(new[] { '?', '#' });
            if (query >= 0) url = url.Substring(0, query);
            return url.Substring(url.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        internal static string EntryFolder(string bundleName, Hash128 hash) { return Path.Combine(BundleFolder(bundleName), hash.ToString()); }

        /// <summary>Marks a version as used now.</summary>
        internal static void Touch(string entry) { if (Directory.Exists(entry)) Directory.SetLastWriteTimeUtc(entry, DateTime.UtcNow); }

        static string BundleFolder(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName) || bundleName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || bundleName == "." || bundleName == "..")
                throw new ArgumentException("Invalid asset bundle name '" + bundleName + "'");
            return Path.Combine(CachePath, bundleName);
        }

        static bool DropIfExpired(string entry)
        {
            if ((DateTime.UtcNow - Directory.GetLastWriteTimeUtc(entry)).TotalSeconds <= expirationDelay) return false;
            Directory.Delete(entry, true);
            return true;
        }
    }
}

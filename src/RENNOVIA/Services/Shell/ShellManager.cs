/*
 * Keeps the shell's bundle lists in step with the remote config. A config update rebuilds All and
 * splits it into Downloaded and NotDownloaded by checking the engine cache. It also clears cached
 * versions of bundles that were dropped, recomputes New and stores New in local prefs. Only then
 * does it raise OnUpdated. Init must run first so the config handler is subscribed. DownloadBundle
 * depends on All having been built by an update, and a successful download moves the bundle from
 * NotDownloaded and New into Downloaded.
 */
using System.Collections.Generic;
using System.Text;
using RENNOVIA.CommandHandling;
using RENNOVIA.FileStorage;
using RENNOVIA.StateMachines.ScreenState;
using UnityEngine;

namespace RENNOVIA.Services.Shell
{
    public static class ShellManager
    {
        /// <summary>
        /// Local prefs key under which the New list is stored as JSON between runs.
        /// </summary>
        private static readonly string L_NEW = "SM_L_N";

        public delegate void OnUpdatedContainer();
        public static event OnUpdatedContainer OnUpdated;

        private static bool isInited = false;

        private static ConfigManager.OnUpdatedContainer configUpdatedHandler;
        private static DownloadingProgress.OnComplitedContainer bundleDownloadedHandler;

        public static List<BundleInfo> All { get; private set; }
        public static List<BundleInfo> Downloaded { get; private set; }
        public static List<BundleInfo> NotDownloaded { get; private set; }
        public static List<BundleInfo> New { get; private set; }
        private static MgLocalPrefs localPrefs = null;

        public static void Init()
        {
            // Only the first call initializes; later calls return at once.
            if (isInited == false) isInited = true;
            else return;
            Debug.Log("ShellManager: Init: Start initialization...");

            localPrefs = MgLocalPrefs.instance;

            if (configUpdatedHandler == null)
            {
                configUpdatedHandler = new ConfigManager.OnUpdatedContainer(OnConfigUpdated);
            }

            // The handler is subscribed before ConfigManager.Init runs, so an update raised during
            // that call also reaches OnConfigUpdated.
            ConfigManager.OnUpdated += configUpdatedHandler;

            RemoteSettingsManager.Init();
            ConfigManager.Init();
        }

        public static DownloadingProgress DownloadBundle(BundleInfo bundleInfo, int attempts = 1)
        {
            if (bundleInfo == null || string.IsNullOrEmpty(bundleInfo.Name)) return null;

            // All is null until the first config update, so this call needs that update to have
            // happened. The lookup matches by BundleInfo equality, so a caller's copy resolves to
            // the entry held in All.
            var bundleInfoActual = All.Find(x => x.Equals(bundleInfo));
            if (bundleInfoActual != null)
            {
                var bundleVersion = ConfigManager.bundleVersions.Find(bundleInfoActual);
                if (bundleVersion != null)
                {
                    string path = PathUtil.GetBundlePath(bundleInfoActual);
                    // The factory is run once here and also handed to DownloadingProgress together
                    // with the attempt count, so it captures the path, hash and CRC of this
                    // bundle.
                    System.Func<RESTClient.RestRequest> createRequest = () => CreateRestRequest(path, Hash128.Parse(bundleVersion.Hash), bundleVersion.CRC);
                    RESTClient.RestRequest request = createRequest();
                    if (request != null)
                    {
                        Debug.Log("ShellManager: DownloadingProgress: Start loading bundle ", bundleVersion.ToDebugStr());

                        var downloadingProgress = new DownloadingProgress(request, bundleVersion, createRequest, attempts);
                        // A single delegate instance is created once and attached to every
                        // download.
                        if (bundleDownloadedHandler == null)
                        {
                            bundleDownloadedHandler = new DownloadingProgress.OnComplitedContainer(OnBundleDownloaded);
                        }
                        downloadingProgress.OnComplited += bundleDownloadedHandler;
                        return downloadingProgress;
                    }
                    else
                    {
                        Debug.Log("ShellManager: DownloadingProgress: Can't create request for bundle: ", bundleInfo.ToDebugStr());
                        return null;
                    }
                }
            }
            Debug.Log("ShellManager: DownloadingProgress: Can't find bundle: ", bundleInfo.ToDebugStr());
            return null;
        }

        private static RESTClient.RestRequest CreateRestRequest(string path, Hash128 hash128, uint crc)
        {
            return FileLoader.GetAssetBundleRequest(FileLoader.LoadSet.SHELL, path, hash128, crc);
        }

        private static void OnBundleDownloaded(DownloadingProgress downloadingProgress)
        {
            // A failed response with attempts left is only logged. The lists change only on code
            // 200; with no attempts left, a non-200 code is logged as an error.
            if (downloadingProgress.Attempts > 0 && downloadingProgress.responseCode != 200)
            {
                Debug.Log("ShellManager: OnBundleDownloaded: Downloading bundle is failded. ", downloadingProgress.bundleInfo.ToDebugStr(false), "  Attempts left:", downloadingProgress.Attempts);
            }
            else
            {
                var bundleVersion = downloadingProgress.bundleInfo;
                if (downloadingProgress.responseCode == 200)
                {
                    // A success moves the bundle into Downloaded, takes it out of NotDownloaded
                    // and New, and saves New at once, so it stays out of New after a restart.
                    Downloaded.Add(bundleVersion);
                    NotDownloaded.Remove(bundleVersion);
                    New.Remove(bundleVersion);
                    SaveBundleInfoList(New, L_NEW);

                    Debug.Log("ShellManager: OnBundleDownloaded: Downloading bundle is finished.", bundleVersion.ToDebugStr());
                }
                else
                {
                    Debug.Log("ShellManager: OnBundleDownloaded: Downloading Error!. Code: ", downloadingProgress.responseCode, "; ", bundleVersion.ToDebugStr());
                }
            }
        }

        private static void OnConfigUpdated(BundleVersions bundleVersions)
        {
            UpdateBundlesLists();
 
            // The lists are rebuilt before OnUpdated fires, so listeners read the new state.
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }
        private static void UpdateBundlesLists()
        {
            var versions = ConfigManager.bundleVersions;
            // With no version data the previous lists stay as they are.
            if (versions == null || versions.VersionsInfo == null)
            {
                return;
            }

            // The previous All is kept so the new list can be compared against it for cache
            // pruning and for finding new bundles.
            var all_old = All;
            All = new List<BundleInfo>(versions.VersionsInfo.Length);
            Downloaded = new List<BundleInfo>(All.Count);
            NotDownloaded = new List<BundleInfo>(All.Count);
            var sb = new StringBuilder("ShellManager: UpdateBundlesLists: ", 300);
            foreach (var v in versions.VersionsInfo)
            {
                All.Add(v);
                // A bundle counts as downloaded only when the cache holds that exact name and
                // hash, so a cached older hash puts it in NotDownloaded.
                if (Caching.IsVersionCached(v.Name, Hash128.Parse(v.Hash)))
                {
                    Downloaded.Add(v);
                    sb.Append("\n + ");
                }
                else 
                {
                    NotDownloaded.Add(v);
                    sb.Append("\n - ");
                }
                sb.Append('"');
                sb.Append(v.Name);
                sb.Append('"');
            }
            Debug.Log(sb.ToString());

            // The cache is pruned against the whole new list; New is built from the bundles not
            // downloaded yet.
            RemoveOldBundlsFromCache(all_old, All);
            UpdateListOfNewBundles(all_old, NotDownloaded);
        }
        private static void RemoveOldBundlsFromCache(List<BundleInfo> old_bundleInfos, List<BundleInfo> new_bundleInfos)
        {
            // Nothing is pruned on the first update, when there is no previous list, or when
            // either list is empty.
            if (old_bundleInfos == null || new_bundleInfos == null ||
                old_bundleInfos.Count == 0 || new_bundleInfos.Count == 0)
            {
                return;
            }

            var sb = new StringBuilder("ShellManager: RemoveOldBundlsFromCache: Removed:");
            foreach (var b in old_bundleInfos)
            {
                if (new_bundleInfos.Contains(b) == false)
                {
                    sb.Append("\n   ");
                    sb.Append(b.Name);
                    // Every cached version of a bundle that is gone from the config is removed.
                    Caching.ClearAllCachedVersions(b.Name);
                }
            }
            Debug.Log(sb.ToString());
        }
        private static void UpdateListOfNewBundles(List<BundleInfo> old_bundleInfos, List<BundleInfo> new_bundleInfos)
        {
            var list = New;
            // When New is missing or empty, it is restored from local prefs; if nothing is stored,
            // list ends up null.
            if (list == null || list.Count == 0)
            {
                LoadBundleInfoList(ref list, L_NEW);
            }
            if (new_bundleInfos == null)
            {
                New = list;
                SaveBundleInfoList(New, L_NEW);
                Debug.Log("ShellManager: UpdateListOfNewBundles: List \" New\":", ListToDebugLog(New));
            }
            else if (old_bundleInfos == null || old_bundleInfos.Count == 0)
            {
                if (list == null)
                {
                    list = new List<BundleInfo>(new_bundleInfos);
                }
                else
                {
                    // Only those the restored list lacks are added.
                    list.AddRange(new_bundleInfos.FindAll(b => list.Contains(b) == false));
                }
                New = list;
                SaveBundleInfoList(New, L_NEW);
                Debug.Log("ShellManager: UpdateListOfNewBundles: List \" New\":", ListToDebugLog(New));
            }
            else
            {
                if (list == null)
                {
                    list = new List<BundleInfo>();
                }
                
                // Later updates keep only entries that are still not downloaded and add those
                // missing from the previous All. For example, previous All {A,B}, New {A,B} and
                // NotDownloaded {B,C} give {B} and then {B,C}.
                list.RemoveAll(b => new_bundleInfos.Contains(b) == false);
                
                foreach (var b in new_bundleInfos)
                {
                    if (old_bundleInfos.Contains(b) == false)
                    {
                        list.Add(b);
                    }
                }

                New = list;
                SaveBundleInfoList(New, L_NEW);

                Debug.Log("ShellManager: UpdateListOfNewBundles: List \" New\":\n", ListToDebugLog(New));
            }
        }

        private static void SaveBundleInfoList(List<BundleInfo> bundleInfos, string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            // An empty or null list clears the stored value instead of writing an empty array.
            if (bundleInfos == null || bundleInfos.Count == 0)
            {
                localPrefs.SetValue<string>(null, key);
            }
            else
            {
                // JsonUtility cannot serialize a top-level array, so the list is wrapped in an
                // object with an array field.
                var json = JsonUtility.ToJson(new RESTClient.Wrapper<BundleInfo> { array = bundleInfos.ToArray() });
                localPrefs.SetValue(json, key);
            }
            localPrefs.Save();
        }
        private static void LoadBundleInfoList(ref List<BundleInfo> bundleInfos, string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            // The ref list is cleared and set to null first, so any early return or parse failure
            // leaves the caller with null.
            if (bundleInfos != null)
            {
                bundleInfos.Clear();
                bundleInfos = null;
            }

            string json = string.Empty;
            if (localPrefs.GetValue(key, ref json) == false || string.IsNullOrEmpty(json)) return;
            try
            {
                var list = JsonUtility.FromJson<RESTClient.Wrapper<BundleInfo>>(json);
                bundleInfos = new List<BundleInfo>(list.array);
            }
            catch (System.Exception)
            {
                //NOTE: Here make temporary decision - let's go further without bundle info list.
                Debug.Log("ShellManager: SaveBundleInfoList: Can't pase data for key \"", key, "\"");
            }
        }

        /// <summary>
        /// Gives a readable form for logs, with "null" and "empty" for those cases and one indented
        /// line per bundle otherwise.
        /// </summary>
        private static string ListToDebugLog(List<BundleInfo> bundleInfos)
        {
            if (bundleInfos == null) return ("null");
            if (bundleInfos.Count == 0) return ("empty");

            var sb = new StringBuilder(bundleInfos.Count * 30); // NOTE approximately string size in symbols (for reservation of space)
            foreach (var b in bundleInfos)
            {
                if (bundleInfos != null)
                {
                    sb.Append("\n   ");
                    sb.Append(b.ToDebugStr());
                }
            }
            return sb.ToString();
        }
    }
}

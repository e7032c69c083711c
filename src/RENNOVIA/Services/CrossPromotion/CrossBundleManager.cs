/*
 * Loads prefabs from asset bundles by name and hands instances to requesters through success and
 * failure handlers. The first request for a name registers a BundleData entry and spawns a
 * GameObject with a CrossBundleLoader, whose LoadCompleted and FirstLoadFailed events move the
 * entry through its BundleState values. A coroutine then probes the loaded bundle: it loads a
 * GameObject asset named by the bundle's app tag, instantiates it, parents it under this object
 * and may add a colored storage marker. The instance is passed to every queued success handler.
 * Handlers wait per bundle in PrefabRequestCallbacks until an outcome arrives, and later requests
 * for an available bundle reuse the kept AssetBundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class CrossBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Name given to the storage marker object added under a prefab.
        /// </summary>
        public const string markerObjName = "(tech)serverMarker";
        /// <summary>
        /// Storage label used when the loader reports no storage; success analytics are skipped for
        /// bundles that carry this label.
        /// </summary>
        private const string _cacheStorageName = "cache";

        /// <summary>
        /// One entry per requested bundle name, added on the first request; no member of this class
        /// removes entries.
        /// </summary>
        private Dictionary<string, BundleData> _bundles = new Dictionary<string, BundleData>();
        private Dictionary<string, PrefabRequestCallbacks> _prefabsRequestCallbacks = new Dictionary<string, PrefabRequestCallbacks>();

        public static void DeleteCachedBundles()
        {
            const string className = "CrossBundleManager";

            try
            {
                // Only the first cache is scanned. Any exception, whether from here or from a
                // deletion, ends the scan and is logged; folders already deleted stay deleted.
                var cacheDir = Caching.GetCacheAt(0);
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(cacheDir.path);

                // If AutoDetect yields STORE, a folder named STORE-prefab-puzzle-banner-2 matches.
                // The pattern is unanchored, so a name with text before STORE also matches, and
                // any regex characters in the store text keep their regex meaning.
                string bundlePattern = string.Format("{0}-prefab-.*-(ico|banner)-.*", MageAppStore.std.AutoDetect());
                System.Text.RegularExpressions.Regex regExp = new System.Text.RegularExpressions.Regex(bundlePattern);


                CrossLogger.LogInfoMsg(className, "Deleting cp bundles at ", dirInfo.FullName, ":");
                foreach (System.IO.DirectoryInfo dir in dirInfo.GetDirectories())
                {
                    if (regExp.Match(dir.Name).Success)
                    {
                        System.IO.Directory.Delete(dir.FullName, true);
                        CrossLogger.LogInfoMsg(className, "Deleted bundle named ", dir.Name, ";");
                    }
                }

                CrossLogger.LogInfoMsg(className, "Finished deleting cp bundles.");
            }
            catch (Exception e)
            {
                CrossLogger.LogErrorMsg(className, "Failed to delete cp bundles:", e.Message, ".");
            }
        }

        private Dictionary<string, Color> __bundleStorageMarkersColors;
        /// <summary>
        /// Built once, on first use, from the showBundleStorage remote setting, which maps storage
        /// names to colors; for example, "cache=#FF0000" gives prefabs from the cache storage a red
        /// marker. Values ColorUtility cannot parse are skipped, and later changes to the setting
        /// are not seen by this instance.
        /// </summary>
        private Dictionary<string, Color> _bundleStorageMarkersColors
        {
            get
            {
                if (__bundleStorageMarkersColors == null)
                {
                    __bundleStorageMarkersColors = new Dictionary<string, Color>();
                    var remoteSettings = CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.showBundleStorageKey);
                    foreach (var pair in remoteSettings)
                    {
                        if (__bundleStorageMarkersColors.ContainsKey(pair.Key))
                        {
                            continue;
                        }

                        Color color;
                        if (ColorUtility.TryParseHtmlString(pair.Value, out color))
                        {
                            __bundleStorageMarkersColors.Add(pair.Key, color);
                        }
                    }
                }
                return __bundleStorageMarkersColors;
            }
        }

        /// <summary>
        /// Lifecycle of one bundle entry. InitialDownload and RepeatedDownload follow the loader,
        /// Processing covers the probing coroutine, and Unavailable and Available are results,
        /// though Available returns to Processing on each new request.
        /// </summary>
        private enum BundleState
        {
            InitialDownload,
            RepeatedDownload,
            Processing,
            Unavailable,
            Available
        }

        /// <summary>
        /// Dispatches on the bundle's state. The second PromoPrefabLoadEventArgs argument is false
        /// only for a failure reported while the bundle is being downloaded again.
        /// </summary>
        public void GetPrefabAsync(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler = null)
        {
            if (_bundles.ContainsKey(bundleName))
            {
                switch (_bundles[bundleName].state)
                {
                    case BundleState.InitialDownload:
                    case BundleState.Processing:
                        AddCallbacks(bundleName, successHandler, failureHandler);
                        break;
                    // The first download failed and a retry is running, so the failure handler is
                    // told at once and not queued, while the success handler waits for the retry.
                    case BundleState.RepeatedDownload:
                        if (failureHandler != null)
                        {
                            failureHandler(new PromoPrefabLoadEventArgs(bundleName, false, null));
                        }
                        AddCallbacks(bundleName, successHandler, null);
                        break;
                    // The failure is final and nothing is queued, so the success handler never
                    // runs for this request.
                    case BundleState.Unavailable:
                        if (failureHandler != null)
                        {
                            failureHandler(new PromoPrefabLoadEventArgs(bundleName, true, null));
                        }
                        break;
                    // A fresh instance is made for this request. StartCoroutine runs the coroutine
                    // up to its first yield at once, so the state is already Processing when this
                    // returns, and further requests only queue their handlers.
                    case BundleState.Available:
                        AddCallbacks(bundleName, successHandler, failureHandler);
                        StartCoroutine(GetPrefabFromBundleAsync(bundleName, _bundles[bundleName].bundle));
                        break;
                }
            }
            else
            {
                // Handlers are queued and the entry is registered before the loader starts, so
                // load events raised at any point find both.
                AddCallbacks(bundleName, successHandler, failureHandler);
                _bundles.Add(bundleName, new BundleData());
                // This branch runs only on the first request for a name, so one loader GameObject
                // is created per bundle name.
                GameObject loaderObj = new GameObject(StringUtils.GetBundleLoaderGObjName(bundleName));
                CrossBundleLoader loader = loaderObj.AddComponent<CrossBundleLoader>();
                loader.LoadCompleted += new EventHandler<PromoBundleLoadEventArgs>(OnLoadCompleted);
                loader.FirstLoadFailed += new EventHandler<PromoBundleLoadEventArgs>(OnFirstLoadFailed);
                loader.LoadAsync(bundleName);
            }
        }

        /// <summary>
        /// Unknown bundle names are ignored.
        /// </summary>
        public void RemoveCallbacks(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
        {
            if (!_prefabsRequestCallbacks.ContainsKey(bundleName))
            {
                return;
            }

            _prefabsRequestCallbacks[bundleName].RemoveCallbacks(successHandler, failureHandler);
        }

        private void OnLoadCompleted(object sender, PromoBundleLoadEventArgs eventArgs)
        {
            // Registers a name this manager has not seen, so the state writes below cannot throw
            // KeyNotFoundException.
            if (!_bundles.ContainsKey(eventArgs.bundleName))
            {
                LogError("Bundle ", eventArgs.bundleName, " supposed to be registered, but it is not! Registering it now.");
                _bundles.Add(eventArgs.bundleName, new BundleData());
            }

            // An empty storage from the loader becomes "cache", which later suppresses success
            // analytics and selects the marker color for that label.
            _bundles[eventArgs.bundleName].storage = !string.IsNullOrEmpty(eventArgs.storage) ? eventArgs.storage : _cacheStorageName;

            // Only this path passes initialTest as true, so analytics and the "won't be reloaded"
            // messages apply to freshly loaded bundles, not to the reuse of an available one.
            if (eventArgs.bundle != null)
            {
                StartCoroutine(GetPrefabFromBundleAsync(eventArgs.bundleName, eventArgs.bundle, true, eventArgs.attempt, eventArgs.downloadSpeed));
            }
            else
            {
                // A completed load without a bundle is final, and every queued failure handler is
                // told the bundle will not be reloaded.
                _bundles[eventArgs.bundleName].state = BundleState.Unavailable;
                SendFailureEventsToSubscribers(eventArgs.bundleName, willbeReloaded: false);
            }
        }

        private void OnFirstLoadFailed(object sender, PromoBundleLoadEventArgs eventArgs)
        {
            if (!_bundles.ContainsKey(eventArgs.bundleName))
            {
                LogError("Bundle ", eventArgs.bundleName, " supposed to be registered, but it is not! Registering it now.");
                _bundles.Add(eventArgs.bundleName, new BundleData());
            }

            // From now on, requests get an immediate non-final failure while their success
            // handlers wait for the retry.
            _bundles[eventArgs.bundleName].state = BundleState.RepeatedDownload;
            // The loader tries again, so the failure is not final. Failure handlers are cleared by
            // this call, so requesters must ask again after a failed first attempt; success
            // handlers stay registered.
            SendFailureEventsToSubscribers(eventArgs.bundleName, willbeReloaded: true);
        }

        /// <summary>
        /// The per-bundle handler list is created on demand; null handlers are dropped inside
        /// PrefabRequestCallbacks.AddCallbacks.
        /// </summary>
        private void AddCallbacks(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
        {
            if (!_prefabsRequestCallbacks.ContainsKey(bundleName))
            {
                _prefabsRequestCallbacks.Add(bundleName, new PrefabRequestCallbacks(bundleName));
            }
            _prefabsRequestCallbacks[bundleName].AddCallbacks(successHandler, failureHandler);
        }

        /// <summary>
        /// downloadAttempt and downloadSpeed only feed analytics; their defaults are used when an
        /// available bundle is reused.
        /// </summary>
        private IEnumerator GetPrefabFromBundleAsync(string bundleName, AssetBundle bundle, bool initialTest = false, int downloadAttempt = -1, string downloadSpeed = "")
        {
            // Set first, before any yield, so requests that arrive during the asset load are
            // queued instead of starting a second probe.
            _bundles[bundleName].state = BundleState.Processing;
            if (bundle == null)
            {
                LogError("Lost bundle ", bundleName, " somewhere. Does not suppose to happen.");
                BundleProcessingFailed(bundleName, bundle);
                yield break;
            }

            // The prefab must be a GameObject asset named after the bundle's app tag, and the
            // coroutine waits here for the async load to finish.
            AssetBundleRequest assetBundleRequest = bundle.LoadAssetAsync<GameObject>(StringUtils.GetAppTag(bundleName));
            yield return assetBundleRequest;
            if (assetBundleRequest.asset == null)
            {
                if (initialTest)
                {
                    LogError("Bundle ", bundleName, " suppose to have asset named", StringUtils.GetAppTag(bundleName), "so we can process it, but it does not. Bundle is unusable and won't be reloaded.");
                    CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
                }
                else
                {
                    LogError("Bundle", bundleName, "somehow lost its content even though it was fine previously. Does not suppose to happen.");
                }
                // Marks the bundle Unavailable, so later requests fail at once with a final
                // failure.
                BundleProcessingFailed(bundleName, bundle);
                yield break;
            }

            // Handlers receive this instance, not the loaded asset.
            GameObject prefabObj = Instantiate(assetBundleRequest.asset) as GameObject;
            if (prefabObj == null)
            {
                if (initialTest)
                {
                    LogError("Can not instantiate bundle's", bundleName, "content. Bundle is unusable and won't be reloaded.");
                    CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
                }
                else
                {
                    LogError("Can not instantiate bundle's", bundleName, "content even though it was fine previously. Does not suppose to happen.");
                }
                BundleProcessingFailed(bundleName, bundle);
                yield break;
            }

            // Success analytics go out only on the first load, and only when the bundle came from
            // a storage other than the cache label.
            if (initialTest && _bundles[bundleName].storage != _cacheStorageName)
            {
                CPBundleLoadingAnalytics.SendSuccessfulLoadAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage, downloadSpeed);
            }

            // The bundle is kept only after a successful probe, so later requests can instantiate
            // from it without reloading.
            _bundles[bundleName].bundle = bundle;
            _bundles[bundleName].state = BundleState.Available;

            PreparePrefabForUse(bundleName, prefabObj);
            // Every queued success handler receives the same instance; the handler list is
            // emptied.
            SendSuccessEventToSubscribers(bundleName, prefabObj);
        }

        /// <summary>
        /// Parents the instance under this manager and adds ReApplyShadersBehaviour through
        /// SafeAddComponent. It then adds a storage marker only when the remote setting names a
        /// color for this bundle's storage.
        /// </summary>
        private void PreparePrefabForUse(string bundleName, GameObject prefabObj)
        {
            CrossUtils.SetParent(prefabObj.transform, transform, true);
            prefabObj.SafeAddComponent<ReApplyShadersBehaviour>();

            if (_bundleStorageMarkersColors.Count == 0)
            {
                return;
            }
            if (!_bundleStorageMarkersColors.ContainsKey(_bundles[bundleName].storage))
            {
                return;
            }

            Color storageColor = _bundleStorageMarkersColors[_bundles[bundleName].storage];
            // If the marker prefab is missing from Resources, or its copy lacks a Renderer with a
            // _Color material property, the prefab stays without a marker and any copy made is
            // destroyed.
            GameObject markerObj = Resources.Load<GameObject>("UI/bundleServerMark");
            if (markerObj == null)
            {
                return;
            }
            markerObj = Instantiate(markerObj);
            if (markerObj == null)
            {
                return;
            }
            markerObj.name = markerObjName;

            Renderer objRenderer = markerObj.GetComponent<Renderer>();
            if (objRenderer == null || objRenderer.material == null || !objRenderer.material.HasProperty("_Color"))
            {
                Destroy(markerObj);
                return;
            }

            objRenderer.material.SetColor("_Color", storageColor);
            markerObj.transform.parent = prefabObj.transform;
            markerObj.transform.localPosition = Vector3.zero;
            // The marker sits at the prefab's origin but starts inactive, so it shows only once
            // something enables it.
            markerObj.SetActive(false);
        }

        /// <summary>
        /// Unload(true) also destroys objects loaded from the bundle. The entry then becomes
        /// Unavailable, and queued failure handlers are told the bundle will not be reloaded.
        /// </summary>
        private void BundleProcessingFailed(string bundleName, AssetBundle bundle)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
                bundle = null;
            }

            _bundles[bundleName].state = BundleState.Unavailable;
            _bundles[bundleName].bundle = null;
            SendFailureEventsToSubscribers(bundleName, willbeReloaded: false);
        }

        private void LogError(params object[] text)
        {
            CrossLogger.LogErrorMsg("CrossBundleManager", text);
        }

        /// <summary>
        /// Does nothing when no handler was ever queued for the name.
        /// </summary>
        private void SendSuccessEventToSubscribers(string bundleName, GameObject prefabObj)
        {
            if (_prefabsRequestCallbacks.ContainsKey(bundleName))
            {
                _prefabsRequestCallbacks[bundleName].PerformSuccessCallbacks(prefabObj);
            }
        }

        private void SendFailureEventsToSubscribers(string bundleName, bool willbeReloaded)
        {
            if (_prefabsRequestCallbacks.ContainsKey(bundleName))
            {
                _prefabsRequestCallbacks[bundleName].PerformFailureCallbacks(willbeReloaded);
            }
        }

        /// <summary>
        /// Pending handlers for one bundle. Each list is cleared when it runs, so each handler
        /// fires at most once per outcome.
        /// </summary>
        private class PrefabRequestCallbacks
        {
            private string _bundleName;
            private List<Action<PromoPrefabLoadEventArgs>> _success = new List<Action<PromoPrefabLoadEventArgs>>();
            private List<Action<PromoPrefabLoadEventArgs>> _failure = new List<Action<PromoPrefabLoadEventArgs>>();

            public PrefabRequestCallbacks(string bundleName)
            {
                _bundleName = bundleName;
            }

            public void AddCallbacks(Action<PromoPrefabLoadEventArgs> successCallback, Action<PromoPrefabLoadEventArgs> failureCallback)
            {
                if (successCallback != null)
                {
                    _success.Add(successCallback);
                }
                if(failureCallback != null)
                {
                    _failure.Add(failureCallback);
                }
            }

            public void RemoveCallbacks(Action<PromoPrefabLoadEventArgs> successCallback, Action<PromoPrefabLoadEventArgs> failureCallback)
            {
                // List.Remove drops only the first match, so a handler added twice stays queued
                // once.
                if (successCallback != null && _success.Contains(successCallback))
                {
                    _success.Remove(successCallback);
                }
                if(failureCallback != null && _failure.Contains(failureCallback))
                {
                    _failure.Remove(failureCallback);
                }
            }

            public void PerformSuccessCallbacks(GameObject prefabObj)
            {
                // The handlers run from a copy and the list is emptied first, so a handler that
                // asks for the same bundle again adds to the emptied list.
                var callbacks = new List<Action<PromoPrefabLoadEventArgs>>(_success);
                _success.Clear();
                foreach (var callback in callbacks)
                {
                    if (callback != null)
                    {
                        callback(new PromoPrefabLoadEventArgs(_bundleName, true, prefabObj));
                    }
                }
            }

            /// <summary>
            /// The second event argument is true when the failure is final, matching the flag
            /// GetPrefabAsync sends for an Unavailable bundle.
            /// </summary>
            public void PerformFailureCallbacks(bool willbeReloaded)
            {
                foreach (var callback in _failure)
                {
                    if (callback != null)
                    {
                        callback(new PromoPrefabLoadEventArgs(_bundleName, !willbeReloaded, null));
                    }
                }
                _failure.Clear();
            }
        }

        /// <summary>
        /// Mutable record per bundle name; storage stays empty until the loader reports completion.
        /// </summary>
        private class BundleData
        {
            public BundleState state = BundleState.InitialDownload;
            public AssetBundle bundle = null;
            public string storage = string.Empty;
        }
    }
}

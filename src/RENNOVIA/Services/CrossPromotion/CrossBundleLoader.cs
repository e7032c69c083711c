/*
 * Downloads one cross-promotion asset bundle, reports the outcome through events, then destroys
 * its own GameObject. LoadAsync builds the storage URL from the bundle name and checks Unity's
 * cache for the file, which decides between a cache load and a server load, then starts
 * PerformDownload. OnAssetBundleDownloadComplete either finishes with the bundle and a speed
 * bucket or passes the failure to BundleDownloadFailed. BundleDownloadFailed either retries after
 * a remotely configured delay through WaitAndRepeatRequest or ends the load. _state guards against
 * overlapping requests, _attempt counts requests for logs and analytics, and OnApplicationPause
 * keeps paused time out of the download timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RENNOVIA.FileStorage;

namespace RENNOVIA.Services.CrossPromotion {

    /// <summary>
    /// Single-use component: once a load completes the GameObject is destroyed, so each bundle load
    /// needs a new instance.
    /// </summary>
    public class CrossBundleLoader : MonoBehaviour {

        //state info:
        enum LoadState {
            /// <summary>
            /// Default value of _state, and the only state in which LoadAsync starts a load.
            /// </summary>
            Idle,
            Downloading,
            /// <summary>
            /// Set between a failed attempt and its delayed retry; it differs from Downloading, so
            /// PerformDownload's guard lets the retry through.
            /// </summary>
            WaitingToRepeateRequest,
            /// <summary>
            /// Terminal state, set just before LoadCompleted fires and the object is destroyed.
            /// </summary>
            Completed
        }

        LoadState _state;
        bool _sendExtendedAnalytics;
        string _analyticsBundleName;
        /// <summary>
        /// Incremented by each PerformDownload call, so the first request is attempt 1; it gates
        /// FirstLoadFailed and the first-attempt-only analytics.
        /// </summary>
        int _attempt;
        /// <summary>
        /// Fixed hash passed with every request to FileLoader.GetAssetBundle; it is the same for
        /// all bundles.
        /// </summary>
        readonly Hash128 _bundleHash = new Hash128(1, 1, 1, 1);

        // download parameters (url, bundle name)
        string _bundleName;
        string _url;
        /// <summary>
        /// True when Unity's cache already holds any version of the file; it turns off the
        /// server-only logging and analytics and blanks the storage type on success.
        /// </summary>
        bool _loadBundleFromCache;

        // settings getters:
        int _repeatFailedRequestDelay { get { return RemoteSettings.GetInt(CPRemoteSettings.bundleRequestDelayKey, __repeatFailedRequestDelay); } }
        /// <summary>
        /// Fallback delay in seconds before a failed request is repeated, used when the remote
        /// setting is absent.
        /// </summary>
        const int __repeatFailedRequestDelay = 300;

        AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings { get { return AppSettings.instance.promo.loadingBundlesLog; } }
        /// <summary>
        /// Stage and failure analytics go out only for server loads: on every attempt when extended
        /// analytics is enabled remotely, otherwise only on attempt 1.
        /// </summary>
        bool _sendRepeatedStageAnalytics { get { return !_loadBundleFromCache && (_sendExtendedAnalytics || _attempt == 1); } }


        // events:
        public event EventHandler<PromoBundleLoadEventArgs> FirstLoadFailed;
        /// <summary>
        /// Raised on success or final failure, immediately before the GameObject is destroyed.
        /// </summary>
        public event EventHandler<PromoBundleLoadEventArgs> LoadCompleted;


        // public:
        public void LoadAsync(string bundleName) {
            _bundleName = bundleName;

            // The empty-name check runs before the state check, so it completes with failure and
            // destroys the object whatever _state is.
            if (string.IsNullOrEmpty(_bundleName)) {
                LogMessage(
                    CrossLogger.MessageType.Error,
                    "received empty bundle name, download will be cancelled!");
                LoadCompletedWithFailure(string.Empty, "wrong bundle name");
                return;
            }

            if (_state != LoadState.Idle) {
                LogMessage(
                    CrossLogger.MessageType.Error,
                    _bundleName,
                    "- loader is already running, new download request is useless!");
                return;
            }

            // Keeps the loader alive across scene loads so the download and any retry delay
            // survive; CompleteLoading destroys it.
            DontDestroyOnLoad(gameObject);

            string fileName = bundleName + ".unity3d";
            // Path shape is container/release/app tag/file name, with the app tag derived from the
            // bundle name.
            _url = string.Format(
                "{0}/{1}/{2}/{3}",
                RENNOVIA.FileStorage.Client.AppCommunicationContainer,
                "release",
                StringUtils.GetAppTag(bundleName),
                fileName
            );


            List<Hash128> cachedHashes = new List<Hash128>();
            // Cached versions are looked up by the file name, not by the full URL.
            Caching.GetCachedVersions(fileName, cachedHashes);
            _loadBundleFromCache =
                cachedHashes != null &&
                cachedHashes.Count != 0;

            if (!_loadBundleFromCache) {
                LogMessage(
                    CrossLogger.MessageType.Info,
                    fileName,
                    " - starting download from server.");
                // Counter and analytics name are set up only for server loads, matching
                // _sendRepeatedStageAnalytics, which is false for every cache load.
                CPBundleLoadingAnalytics.IncreaseBundlesToLoadCounter();

                _analyticsBundleName = StringUtils.GetAnalyticsBundleName(bundleName);
                _sendExtendedAnalytics = RemoteSettings.GetBool(CPRemoteSettings.extendedBundleAnalyticsKey, false);
            } else {
                LogMessage(
                    CrossLogger.MessageType.Info,
                    fileName,
                    " - starting download from cache.");
            }

            PerformDownload();
        }



        // private:
        void PerformDownload() {
            // Blocks a second request while one is in flight; from Idle or WaitingToRepeateRequest
            // it proceeds.
            if (_state == LoadState.Downloading) {
                return;
            }
            _state = LoadState.Downloading;
            _attempt++;

            // The timer restarts on every attempt, so downloadTime measures only the latest
            // attempt, minus any time spent paused.
            _savedTime = 0;
            _startTime = Time.realtimeSinceStartup;
            if (!_loadBundleFromCache) {
                Log(
                    "requesting download. Folder hierarchy = ",
                    _url,
                    ".");
            } else {
                Log("requesting download.");
            }
            if (_sendRepeatedStageAnalytics) {
                CPBundleLoadingAnalytics.SendStageAnalytics(
                    _analyticsBundleName,
                    "request",
                    _attempt,
                    CrossStorageUtils.GetCurrentStorageType()
                );
            }

            // The result arrives asynchronously in OnAssetBundleDownloadComplete, which chooses
            // between success, retry and final failure.
            FileLoader.GetAssetBundle(FileLoader.LoadSet.CROSS_PROMO, OnAssetBundleDownloadComplete, _url, _bundleHash, 0);
        }

        void OnAssetBundleDownloadComplete(RESTClient.IRestResponse<AssetBundle> response) {
            string storageType = CrossStorageUtils.GetStorageTypeFromUrl(response.Url);
            // Active download time is the time since the last resume plus the time banked before
            // pauses: start at 10 s, pause at 15 s (5 banked), resume at 100 s, finish at 103 s
            // gives 3 + 5 = 8 s.
            float downloadTime = Time.realtimeSinceStartup - _startTime + _savedTime;

            if (response.IsError) {
                string responceError = CrossStorageUtils.ParseErrorFromServerResponce(response.StatusCode, response.ErrorMessage);
                LogError("received server responce with error. Responce error status = ", responceError, ". Url = ", response.Url);

                // A 404 ends the load with failure; any other error status is retried after the
                // delay.
                BundleDownloadFailed(
                    storageType,
                    responceError,
                    response.StatusCode != 404);

                return;
            }

            AssetBundle bundle = response.Data;
            if (bundle == null) {
                LogError("failed to process responce content (empty data). Url = ", response.Url);
                // Empty data is treated as retryable, the same as a non-404 error.
                BundleDownloadFailed(storageType, "emptyContent", true);
                return;
            }

            string downloadSpeed = string.Empty;
            // Cache loads report no storage type and no speed bucket.
            if (_loadBundleFromCache) {
                storageType = string.Empty;
                Log("cache download finished successfully! Download time = ", downloadTime, " sec.");
            } else if (downloadTime <= 0 || response.Size == 0) {
                if (downloadTime <= 0) {
                    downloadSpeed = "zeroTime";
                    LogWarning(
                        "download finished successfully, but download timer failed to follow bundle loading process, so no download speed data available. Url = ",
                        response.Url
                    );
                }
                if (response.Size == 0) {
                    if (!string.IsNullOrEmpty(downloadSpeed)) {
                        downloadSpeed += "AndSize";
                    } else {
                        downloadSpeed = "zeroSize";
                    }
                    LogWarning(
                        "download finished successfully, but bundle size is 0, so no download speed data available. Url = ",
                        response.Url
                    );
                }
            } else {
                // Example: 2,097,152 bytes is 2048 KB; over 4 s that gives 512 KB/s, which
                // GetDownloadSpeedRange labels (256, 512] KB/sec.
                double downloadData = (double)response.Size / 1024; //in kilobytes
                double speed = downloadData / downloadTime; // (KB/sec)

                Log("server download finished successfully! Bundle size = ",
                    downloadData,
                    " KB; download time = ",
                    downloadTime,
                    " sec; download speed = ",
                    speed,
                    " KB/sec. Url = ",
                    response.Url);

                downloadSpeed = GetDownloadSpeedRange(speed);
            }

            LoadCompletedSuccessfully(storageType, downloadSpeed, bundle);
        }

        /// <summary>
        /// Maps a speed in KB/s to an analytics bucket with an inclusive upper bound and 1 MB =
        /// 1024 KB, so 1500 KB/s falls in (1, 2] MB/sec and anything above 102400 KB/s in &gt;100
        /// MB/sec.
        /// </summary>
        string GetDownloadSpeedRange(double speed) {
            const string longRange = ">100 MB";
            if (speed <= 128) return "<=128 KB" + "/sec";
            if (speed <= 256) return "(128, 256] KB" + "/sec";
            if (speed <= 512) return "(256, 512] KB" + "/sec";
            if (speed <= 1024) return "(512, 1024] KB" + "/sec";
            if (speed <= 2048) return "(1, 2] MB" + "/sec";
            if (speed <= 10240) return "(2, 10] MB" + "/sec";
            if (speed <= 51200) return "(10, 50] MB" + "/sec";
            if (speed <= 102400) return "(50, 100] MB" + "/sec";
            return longRange + "/sec";
        }

        /// <summary>
        /// server is the storage type name used in analytics and event args; reload chooses between
        /// retrying and ending the load.
        /// </summary>
        void BundleDownloadFailed(string server, string reason, bool reload) {
            if (_sendRepeatedStageAnalytics) {
                CPBundleLoadingAnalytics.SendFailedLoadAnalytics(
                    _analyticsBundleName,
                    _attempt,
                    server,
                    reason
                );
            }

            // No attempt limit is applied here: a retryable failure keeps scheduling a new request
            // after each delay until a success or a 404.
            if (reload) {
                if (_attempt == 1) {
                    if (FirstLoadFailed != null) {
                        FirstLoadFailed(this, new PromoBundleLoadEventArgs(
                            _bundleName,
                            server,
                            _attempt,
                            reason));
                    }
                }

                // request download again
                _state = LoadState.WaitingToRepeateRequest;
                // The coroutine is started by its name as a string, so renaming
                // WaitAndRepeatRequest stops retries without a compile error.
                StartCoroutine("WaitAndRepeatRequest");
            } else {
                // we're done with failure
                LoadCompletedWithFailure(server, reason);
            }
        }


        void LoadCompletedSuccessfully(string server, string downloadSpeed, AssetBundle bundle) {
            // Completed is set before the event fires, so a handler that calls LoadAsync is
            // ignored rather than restarting this loader.
            _state = LoadState.Completed;
            LogMessage(
                CrossLogger.MessageType.Info,
                _bundleName,
                " - loading finished successfully.");
            CompleteLoading(new PromoBundleLoadEventArgs(
                _bundleName,
                server,
                _attempt,
                downloadSpeed,
                bundle));
        }

        void LoadCompletedWithFailure(string server, string error) {
            _state = LoadState.Completed;
            LogMessage(
                CrossLogger.MessageType.Info,
                _bundleName,
                " - loading finished with failure.");
            CompleteLoading(new PromoBundleLoadEventArgs(
                _bundleName,
                server,
                _attempt,
                error));
        }

        /// <summary>
        /// Handlers run synchronously before Destroy, and Unity destroys the object only at the end
        /// of the frame, so the loader is still valid inside handlers.
        /// </summary>
        void CompleteLoading(PromoBundleLoadEventArgs eventData) {
            if (LoadCompleted != null) {
                LoadCompleted(this, eventData);
            }

            Destroy(gameObject);
        }

        void Log(params object[] text) {
            LogStageMessage(CrossLogger.MessageType.Info, text);
        }

        void LogError(params object[] text) {
            LogStageMessage(CrossLogger.MessageType.Error, text);
        }

        void LogWarning(params object[] text) {
            LogStageMessage(CrossLogger.MessageType.Warning, text);
        }

        /// <summary>
        /// Prefixes each stage message with the bundle name and attempt, as in name (attempt #2) -
        /// text, and rounds double and float parts to two decimals away from zero, so 0.125 becomes
        /// 0.13.
        /// </summary>
        void LogStageMessage(CrossLogger.MessageType msgType, params object[] text) {
            if (!_logSettings.processing.enabled) {
                return;
            }

            // Four slots are reserved for the prefix, so message parts start at index 4.
            object[] msg = new object[text.Length + 4];
            msg[0] = _bundleName;
            msg[1] = " (attempt #";
            msg[2] = _attempt;
            msg[3] = ") - ";

            for (int textIndex = 0; textIndex < text.Length; ++textIndex) {
                Type objType = text[textIndex].GetType();
                if (objType == typeof(double)) {
                    msg[textIndex + 4] = Math.Round((double)text[textIndex], 2, MidpointRounding.AwayFromZero);
                } else if (objType == typeof(float)) {
                    msg[textIndex + 4] = Math.Round(Convert.ToDouble(text[textIndex]), 2, MidpointRounding.AwayFromZero);
                } else {
                    msg[textIndex + 4] = text[textIndex];
                }
            }


            LogMessage(msgType, msg);
        }

        /// <summary>
        /// Every message from this loader is dropped when processing logging is disabled in the
        /// promo settings.
        /// </summary>
        void LogMessage(CrossLogger.MessageType msgType, params object[] text) {
            if (!_logSettings.processing.enabled) {
                return;
            }

            CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor, "CrossBundleLoader", text);
        }



#region retry request delay
        /// <summary>
        /// The delay is read from remote settings each time, so a changed value applies to the next
        /// retry; PerformDownload then increments _attempt.
        /// </summary>
        IEnumerator WaitAndRepeatRequest() {
            Log("waiting ", _repeatFailedRequestDelay, " seconds to repeat request.");
            yield return new WaitForSeconds(_repeatFailedRequestDelay);

            PerformDownload();

            yield break;
        }
#endregion



#region timer override
        float _startTime;
        float _savedTime;
        /// <summary>
        /// Tracked only while Downloading; pauses during the retry wait are ignored because the
        /// next PerformDownload resets both timer fields.
        /// </summary>
        void OnApplicationPause(bool pause) {
            if (_state != LoadState.Downloading) {
                return;
            }

            if (pause) {
                _savedTime += Time.realtimeSinceStartup - _startTime;
            } else {
                _startTime = Time.realtimeSinceStartup;
            }
        }
#endregion
    }
}

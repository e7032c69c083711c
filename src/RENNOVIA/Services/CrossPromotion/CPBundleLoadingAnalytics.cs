using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Analytics of promo bundle loading: one CPAnalytics.loadingBundleEvent per stage of a load
    /// (stage "request", "loadFailure", "loadSuccess", "processingFailure" with bundle, attempt,
    /// server and the reason or speed), and counters of the bundles a session started to download
    /// from the server and of those that loaded. The counters are kept in local prefs and reported
    /// once by the next session.
    /// </summary>
    public static class CPBundleLoadingAnalytics
    {
        private static string __toLoadKey;
        private static string __loadedKey;
        private static string _toLoadKey { get { return __toLoadKey ?? (__toLoadKey = CPMgLocalPrefs.CreateKey("bundles.toLoad")); } }
        private static string _loadedKey { get { return __loadedKey ?? (__loadedKey = CPMgLocalPrefs.CreateKey("bundles.loaded")); } }

        private static bool _previousSetAside;
        private static int _previousToLoad, _previousLoaded;

        private static AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings
        {
            get { return AppSettings.instance.promo.loadingBundlesLog; }
        }

        public static void IncreaseBundlesToLoadCounter()
        {
            IncreaseCounter(_toLoadKey);
        }

        public static void SendStageAnalytics(string bundleName, string stage, int attempt, string storage)
        {
            SendStage(bundleName, stage, attempt, storage, null);
        }

        public static void SendFailedLoadAnalytics(string bundleName, int attempt, string storage, string reason)
        {
            SendStage(bundleName, "loadFailure", attempt, storage, new Dictionary<string, object> { { "reason", reason } });
        }

        public static void SendFailedProcessingAnalytics(string bundleName, int attempt, string storage)
        {
            SendStage(bundleName, "processingFailure", attempt, storage, null);
        }

        public static void SendSuccessfulLoadAnalytics(string bundleName, int attempt, string storage, string downloadSpeed)
        {
            IncreaseCounter(_loadedKey);
            SendStage(bundleName, "loadSuccess", attempt, storage, new Dictionary<string, object> { { "speed", downloadSpeed } });
        }

        /// <summary>
        /// Reports the counters the previous session left ({stage: "session", toLoad, loaded}) once;
        /// nothing is sent when that session downloaded nothing.
        /// </summary>
        public static void SendAnalyticsFromPreviousSession()
        {
            SetPreviousSessionAside();
            int toLoad = _previousToLoad;
            int loaded = _previousLoaded;
            _previousToLoad = _previousLoaded = 0;
            if (toLoad == 0 && loaded == 0) { return; }

            Send(new Dictionary<string, object>
            {
                { "stage", "session" },
                { "toLoad", toLoad },
                { "loaded", loaded }
            });
        }

        /// <summary>
        /// At the first use in this session the previous session's counters are taken out of the prefs,
        /// so that downloads this session counts before the report are not reported as the previous one's.
        /// </summary>
        private static void SetPreviousSessionAside()
        {
            if (_previousSetAside) { return; }
            _previousSetAside = true;
            _previousToLoad = CPMgLocalPrefs.GetInt(_toLoadKey, 0);
            _previousLoaded = CPMgLocalPrefs.GetInt(_loadedKey, 0);
            CPMgLocalPrefs.DeleteKey(_toLoadKey);
            CPMgLocalPrefs.DeleteKey(_loadedKey);
            CPMgLocalPrefs.TriggerSaveToFile();
        }

        private static void IncreaseCounter(string key)
        {
            SetPreviousSessionAside();
            CPMgLocalPrefs.SetInt(key, CPMgLocalPrefs.GetInt(key, 0) + 1);
            CPMgLocalPrefs.TriggerSaveToFile();
        }

        private static void SendStage(string bundleName, string stage, int attempt, string storage, Dictionary<string, object> otherParams)
        {
            Dictionary<string, object> data = otherParams ?? new Dictionary<string, object>();
            data.Add("bundle", bundleName);
            data.Add("stage", stage);
            data.Add("attempt", attempt);
            data.Add("server", storage);
            Send(data);
        }

        private static void Send(Dictionary<string, object> data)
        {
            if (_logSettings.analytics.enabled)
            {
                CPAnalytics.SendEventAndLog(CPAnalytics.loadingBundleEvent, data, _logSettings.analytics.messageColor);
            }
            else
            {
                CPAnalytics.SendEvent(CPAnalytics.loadingBundleEvent, data);
            }
        }
    }
}

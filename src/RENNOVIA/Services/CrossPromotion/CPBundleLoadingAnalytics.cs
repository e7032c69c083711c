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
        /// Reports the counters the previous session left ({stage: "session", toLoad, loaded}) and
        /// clears them; nothing is sent when that session downloaded nothing.
        /// </summary>
        public static void SendAnalyticsFromPreviousSession()
        {
            int toLoad = CPMgLocalPrefs.GetInt(_toLoadKey, 0);
            int loaded = CPMgLocalPrefs.GetInt(_loadedKey, 0);
            CPMgLocalPrefs.DeleteKey(_toLoadKey);
            CPMgLocalPrefs.DeleteKey(_loadedKey);
            CPMgLocalPrefs.TriggerSaveToFile();
            if (toLoad == 0 && loaded == 0) { return; }

            Send(new Dictionary<string, object>
            {
                { "stage", "session" },
                { "toLoad", toLoad },
                { "loaded", loaded }
            });
        }

        private static void IncreaseCounter(string key)
        {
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

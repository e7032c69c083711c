using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Event names and remote settings keys of the cross-promotion services, and event sending.
    /// Event names read "rennovia.&lt;store&gt;.cp.&lt;name&gt;"; remote settings keys are
    /// RennoviaAnalyticsKey("cp", name) with the detected store, plus the test mark for the test
    /// switches. In the editor events go out only when the promo settings allow it.
    /// </summary>
    public static class CPAnalytics
    {
        private const string _topic = "cp";

        private static string _loadingConfigEvent;
        private static string _loadingBundleEvent;
        private static string _bannerInappEvent;
        private static string _defaultAppLinkEvent;

        public static string loadingConfigEvent { get { return _loadingConfigEvent ?? (_loadingConfigEvent = CreateEventName("loadingConfig")); } }
        public static string loadingBundleEvent { get { return _loadingBundleEvent ?? (_loadingBundleEvent = CreateEventName("loadingBundle")); } }
        public static string bannerInappEvent   { get { return _bannerInappEvent ?? (_bannerInappEvent = CreateEventName("bannerInapp")); } }
        public static string defaultAppLinkEvent { get { return _defaultAppLinkEvent ?? (_defaultAppLinkEvent = CreateEventName("appLinkButton")); } }

        public static string CreateStoreSpecificKey(string name)
        {
            return new RennoviaAnalyticsKey(_topic, name).SetStore().ToString();
        }

        public static string CreateTestStoreSpecificKey(string name)
        {
            return new RennoviaAnalyticsKey(_topic, name).SetStore().MarkAsTest().ToString();
        }

        public static void SendEvent(string eventName, Dictionary<string, object> eventData)
        {
            if (Application.isEditor && !AppSettings.instance.promo.sendAnalyticsInEditor) { return; }
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// Logs the event with its data (also in the editor, where it may not be sent), then sends it.
        /// </summary>
        public static void SendEventAndLog(string eventName, Dictionary<string, object> eventData, Color messageColor)
        {
            string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + " = " + p.Value).ToArray());
            CrossLogger.LogMsg(CrossLogger.MessageType.Info, messageColor, "CPAnalytics", eventName, " {", data, "}");
            SendEvent(eventName, eventData);
        }

        private static string CreateEventName(string name)
        {
            return "rennovia." + MgUnityExtension.ConvertToString(MgUnityExtension.AutoDetect(MageAppStore.std)) + "." + _topic + "." + name;
        }
    }
}

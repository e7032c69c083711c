/*
 * Starts OneSignal push from AppSettings and, when a notification is opened, downloads its banner
 * image into PushNotificationState and switches scene to show it. OneSignal calls the static
 * HandleNotificationOpened, which logs analytics and forwards to the singleton instance;
 * OnShowBanner then starts the ShowBannerAsync coroutine unless a download is already running.
 * Each outcome is reported through AnalyticsService under eventPushName with a state string. Start
 * also sends device tags for the app type and for which known apps are installed.
 */
using RENNOVIA.Services.DynamicLinks;
using OneSignalPush;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ZalteRex.Services.Push
{
    public class OneSignalPushController : GlobalSingletonBehaviour<OneSignalPushController>
    {
        private static string _eventPushName;

        /// <summary>
        /// PlayerPrefs key that remembers the last app type sent as a tag.
        /// </summary>
        public const string tagAppTypeKey = "rennovia_push_tag_apptype";

        /// <summary>
        /// Prefix for the per-language banner URL keys in the notification data.
        /// </summary>
        private const string prefixBannerKey = "banner_";

        /// <summary>
        /// True only while a banner download is awaited; a notification opened meanwhile is logged
        /// as push_rejected.
        /// </summary>
        private bool _bannerInProcess;

        /// <summary>
        /// Set one frame after OneSignal init.
        /// </summary>
        private bool __pushInit;

        /// <summary>
        /// Analytics event name shared with the push buttons: the controller's full type name,
        /// computed once.
        /// </summary>
        public static string eventPushName
        {
            get
            {
                if (_eventPushName == null)
                {
                    _eventPushName = typeof(OneSignalPushController).FullName;
                }
                return _eventPushName;
            }
        }

        /// <summary>
        /// Reads the bundleID entry of the notification data and converts it with ToUnityAnalytics
        /// for use in event parameters.
        /// </summary>
        private static string GetAppIdToUA(Dictionary<string, object> data)
        {
            return GetAppId("bundleID", data).ToUnityAnalytics();
        }

        /// <summary>
        /// Returns the entry's ToString, or an empty string when data is null or lacks the key.
        /// </summary>
        private static string GetAppId(string key, Dictionary<string, object> data)
        {
            string result = string.Empty;
            if (data != null)
            {
                object value;
                if (data.TryGetValue(key, out value))
                {
                    result = value.ToString();
                }
            }
            return result;
        }

        public static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotificationPayload payload = result.notification.payload;
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
            {
                {
                    "bundleID",
                    GetAppIdToUA(payload.additionalData)
                },
                {
                    "state",
                    "push_opened"
                }
            });
            // The opened event is logged even when no controller instance exists; only the message
            // broadcast and the banner need the instance.
            if (GlobalSingletonBehaviour<OneSignalPushController>._instance != null)
            {
                GlobalSingletonBehaviour<OneSignalPushController>._instance.OnNotificationOpened(payload.body, payload.additionalData);
                GlobalSingletonBehaviour<OneSignalPushController>._instance.OnShowBanner(payload);
            }
        }

        /// <summary>
        /// Broadcasts the body and extra data as mg_pnsNotification through Messenger.
        /// </summary>
        protected void OnNotificationOpened(string message, Dictionary<string, object> additionalData)
        {
            Messenger.Broadcast("mg_pnsNotification", message, additionalData);
        }

        private IEnumerator ShowBannerAsync(OSNotificationPayload payload)
        {
            // Does nothing when a banner is already loading or an in-app UI view is showing.
            if (!_bannerInProcess && !GlobalSingletonBehaviour<AppState>.instance.isShowInAppUIView)
            {
                string appUA = GetAppIdToUA(payload.additionalData);
                // Without extra data there is no banner URL or bundle ID, so the state is cleared
                // and data_is_null is logged.
                if (payload.additionalData == null)
                {
                    PushNotificationState.ClearData();
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
                    {
                        {
                            "bundleID",
                            appUA
                        },
                        {
                            "state",
                            "data_is_null"
                        }
                    });
                    yield break;
                }
                // Banner URL lookup order: banner_ plus the current language's ToISO639_1 code,
                // then banner_ plus the code for MageAppUILang.none, then the plain banner key,
                // which falls back to the payload's bigPicture.
                string bannerPath = payload.additionalData.SafeGet(prefixBannerKey + GlobalSingletonBehaviour<AppState>.instance.currentLang.ToISO639_1(), string.Empty).ToString();
                if (string.IsNullOrEmpty(bannerPath))
                {
                    bannerPath = payload.additionalData.SafeGet(prefixBannerKey + MageAppUILang.none.ToISO639_1(), string.Empty).ToString();
                }
                if (string.IsNullOrEmpty(bannerPath))
                {
                    // A null result leaves bannerPath null, which the next check treats as empty.
                    bannerPath = payload.additionalData.SafeGet("banner", payload.bigPicture)?.ToString();
                }
                if (string.IsNullOrEmpty(bannerPath))
                {
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
                    {
                        {
                            "bundleID",
                            appUA
                        },
                        {
                            "state",
                            "banner_path_is_null"
                        }
                    });
                    yield break;
                }
                // Set only for the duration of the download, so OnShowBanner rejects new
                // notifications in the meantime.
                _bannerInProcess = true;
                WWW www = new WWW(bannerPath);
                yield return www;
                // A response counts only when it has no error and more than 16384 bytes; otherwise
                // banner keeps its previous value.
                if (string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 16384)
                {
                    Texture2D texture2D = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    www.LoadImageIntoTexture(texture2D);
                    PushNotificationState.banner = ((!(texture2D != null)) ? Texture2D.blackTexture : texture2D);
                }
                _bannerInProcess = false;
                // blackTexture counts as no banner; on success the text fields and both bundle IDs
                // are copied from the payload.
                if (PushNotificationState.banner != null && PushNotificationState.banner != Texture2D.blackTexture)
                {
                    PushNotificationState.title = payload.title;
                    PushNotificationState.subtitle = payload.subtitle;
                    PushNotificationState.body = payload.body;
                    PushNotificationState.bundleID = GetAppId("bundleID", payload.additionalData);
                    PushNotificationState.paidBundleID = GetAppId("bundleID_paid", payload.additionalData);
                    // An empty PushNotificationState.appID after the bundle IDs are stored
                    // discards the banner and logs appID_is_null.
                    if (string.IsNullOrEmpty(PushNotificationState.appID))
                    {
                        PushNotificationState.ClearData();
                        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
                        {
                            {
                                "bundleID",
                                appUA
                            },
                            {
                                "state",
                                "appID_is_null"
                            }
                        });
                        yield break;
                    }
                    // Clears the OneSignal notifications that are shown, then logs banner_loaded
                    // with appID.
                    OneSignal.ClearOneSignalNotifications();
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
                    {
                        {
                            "bundleID",
                            PushNotificationState.appID
                        },
                        {
                            "state",
                            "banner_loaded"
                        }
                    });
                    // Checked again because the UI view may have opened during the download.
                    if (!GlobalSingletonBehaviour<AppState>.instance.isShowInAppUIView)
                    {
                        GlobalSingletonBehaviour<AppState>.instance.LoadScene(true);
                    }
                }
                else
                {
                    // On a failed or too-small download, clears the state and logs banner_is_null.
                    PushNotificationState.ClearData();
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
                    {
                        {
                            "bundleID",
                            appUA
                        },
                        {
                            "state",
                            "banner_is_null"
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Entry point from HandleNotificationOpened; runs the coroutine on this controller.
        /// </summary>
        public void OnShowBanner(OSNotificationPayload payload)
        {
            if (_bannerInProcess)
            {
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object>
                {
                    {
                        "bundleID",
                        GetAppIdToUA(payload.additionalData)
                    },
                    {
                        "state",
                        "push_rejected"
                    }
                });
            }
            else
            {
                StartCoroutine(ShowBannerAsync(payload));
            }
        }

        /// <summary>
        /// Invoked by name from Start when push is disabled.
        /// </summary>
        private void Shutdown()
        {
            Release(false);
        }

        /// <summary>
        /// Runs as a coroutine; all of the setup below needs pns.enabled and a non-empty
        /// oneSignalAppId.
        /// </summary>
        private IEnumerator Start()
        {
            AppSettings.PNSSettings pns = AppSettings.instance.pns;
            if (pns.enabled && !string.IsNullOrEmpty(pns.oneSignalAppId))
            {
                // Optional delay; values of 0.05 seconds or less skip the wait.
                if (pns.timeWaitPushInit > 0.05f)
                {
                    yield return new WaitForSeconds(pns.timeWaitPushInit);
                }
                // Registers HandleNotificationOpened as the opened callback; in-focus
                // notifications are shown as notifications.
                OneSignal.StartInit(pns.oneSignalAppId, AppSettings.instance.appInfo.googleProjectNumber).HandleNotificationOpened(HandleNotificationOpened).EndInit();
                OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
                OneSignal.permissionObserver += OneSignal_permissionObserver;
                OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
                yield return null;
                __pushInit = true;
                // Sends appType only when no value is stored or the stored one differs from
                // activeAppTypeStr, storing the new value first, so it is sent once per change.
                bool send = !PlayerPrefs.HasKey(tagAppTypeKey) || PlayerPrefs.GetString(tagAppTypeKey, string.Empty) != AppSettings.instance.appInfo.activeAppTypeStr;
                if (send)
                {
                    PlayerPrefs.SetString(tagAppTypeKey, AppSettings.instance.appInfo.activeAppTypeStr);
                    OneSignal.SendTag("appType", AppSettings.instance.appInfo.activeAppTypeStr);
                }
                yield return null;
                // One tag per app identifier: "1" if IsInstalled(true), else "0". Null entries,
                // empty tags and repeats after the first are skipped, and nothing is sent when no
                // tags result.
                Dictionary<string, string> tags = new Dictionary<string, string>();
                List<AppIdentifierInfo> appIdentifiers = GlobalSingletonBehaviour<AppsIdentifiersContoller>.instance.GetAppIdentifiers();
                if (appIdentifiers != null)
                {
                    for (int i = 0; i < appIdentifiers.Count; i++)
                    {
                        if (appIdentifiers[i] != null)
                        {
                            string tag = appIdentifiers[i].tag;
                            if (!string.IsNullOrEmpty(tag) && !tags.ContainsKey(tag))
                            {
                                tags.Add(tag, (!appIdentifiers[i].IsInstalled(true)) ? "0" : "1");
                            }
                        }
                    }
                    if (tags.Count > 0)
                    {
                        OneSignal.SendTags(tags);
                    }
                }
            }
            else
            {
                // With push disabled or no app ID, Shutdown runs after 7 seconds and calls
                // Release(false).
                Invoke("Shutdown", 7f);
            }
        }

        private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
        {
        }

        private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges)
        {
        }
    }
}

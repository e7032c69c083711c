// Stand-in for the OneSignal push SDK (namespace OneSignalPush): init through the StartInit builder, the
// in-focus display option, the permission and subscription observers, tags and clearing notifications,
// each logged. No push service is reached: a notification the user opens is handed in by the host or a
// test through OpenNotification, and is delivered to the opened handler once EndInit has run (one opened
// before that waits for it, as the notification that launched the app does).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OneSignalPush
{
    public class OSNotificationPayload
    {
        public string body;
        public string title;
        public string subtitle;
        public string bigPicture;
        public Dictionary<string, object> additionalData;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification;
    }

    public class OSPermissionStateChanges { }

    public class OSSubscriptionStateChanges { }

    public static class OneSignal
    {
        public enum OSInFocusDisplayOption { Notification = 2 }

        public class UnityBuilder
        {
            internal string appId;
            internal Action<OSNotificationOpenedResult> opened;

            public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
            {
                opened = handler;
                return this;
            }

            public void EndInit()
            {
                Debug.Log("OneSignal.EndInit " + appId);
                _opened = opened;
                DeliverPending();
            }
        }

        static Action<OSNotificationOpenedResult> _opened;
        static readonly List<OSNotificationPayload> _pending = new List<OSNotificationPayload>();

        static OneSignal()
        {
            EngineLoop.Resetting += () => { _opened = null; _pending.Clear(); };
        }

        public static OSInFocusDisplayOption inFocusDisplayType { get; set; }

        public static event Action<OSPermissionStateChanges> permissionObserver;

        public static event Action<OSSubscriptionStateChanges> subscriptionObserver;

        public static UnityBuilder StartInit(string appId, string googleProjectNumber)
        {
            Debug.Log("OneSignal.StartInit " + appId + " (project " + googleProjectNumber + ")");
            return new UnityBuilder { appId = appId };
        }

        public static void SendTag(string key, string value)
        {
            Debug.Log("OneSignal.SendTag " + key + "=" + value);
        }

        public static void SendTags(Dictionary<string, string> tags)
        {
            Debug.Log("OneSignal.SendTags {" + string.Join(", ", tags.Select(p => p.Key + "=" + p.Value)) + "}");
        }

        public static void ClearOneSignalNotifications()
        {
            Debug.Log("OneSignal.ClearOneSignalNotifications");
        }

        /// <summary>The user opens a notification with this payload (the host's or a test's call).</summary>
        public static void OpenNotification(OSNotificationPayload payload)
        {
            Debug.Log("OneSignal: notification opened: " + payload.title);
            _pending.Add(payload);
            DeliverPending();
        }

        static void DeliverPending()
        {
            if (_opened == null) return;
            OSNotificationPayload[] payloads = _pending.ToArray();
            _pending.Clear();
            foreach (OSNotificationPayload payload in payloads)
                _opened(new OSNotificationOpenedResult { notification = new OSNotification { payload = payload } });
        }
    }
}

/*
 * Opens the full version of the app when it is installed and a remote setting allows it. DoAwake
 * destroys the object when the configured id is empty or shorter than 9 characters. Otherwise it
 * builds the remote-setting key, subscribes to the open and push-notification messages, resolves
 * the app URL and starts AsyncTrackApp, and resuming from pause starts that coroutine again. After
 * its frame wait, AsyncTrackApp either consumes the push flag or calls DoOpenApp, which checks the
 * setting and the installation again before logging and opening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FVTSwitchAppController : GlobalSingletonBehaviour<FVTSwitchAppController>
{
    private const int frameWaitAsync = 5;
    /// <summary>
    /// Blocks a second coroutine from doing any work while one is waiting. Both branches clear it
    /// at the end.
    /// </summary>
    private bool _lockAsyncTap = false;
    /// <summary>
    /// Any push-notification message sets this flag, and it is read only after the frame wait. A
    /// push that arrives during that wait cancels one open.
    /// </summary>
    private bool _pushOpened = false;
    private string _afvUrl = String.Empty;
    private string RS_key = String.Empty;
    private IEnumerator AsyncTrackApp(int waitFrames)
    {
        if (!_lockAsyncTap && SysUtilsProxy.AppIsInstalled(_afvUrl))
        {
            _lockAsyncTap = true;
            for (int i = 0; i < waitFrames; ++i)
            {
                // Wait for the specified number of frames
                yield return null;
            }
            // With frameWaitAsync = 5, a push seen within those five frames skips the open. The
            // flag is then cleared after ten more frames.
            if (_pushOpened)
            {
                for (int i = 10; i > 0; --i)
                {
                    // Wait ten frames
                    yield return null;
                }
                _pushOpened = false;
                _lockAsyncTap = false;
            }
            else
            {
                yield return null;
                DoOpenApp();
                _lockAsyncTap = false;
            }
        }
    }
    private void OnPushOpened(string message, Dictionary<string, object> data)
    {
        _pushOpened = true;
    }

    void DoOpenApp()
    {
        // Both checks run again here because OnAction calls this method directly, with no frame
        // wait.
        if (RemoteSettings.GetBool(RS_key)
        && SysUtilsProxy.AppIsInstalled(_afvUrl))
        {
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(new RennoviaAnalyticsKey("fvs", "open").ToString(),
            new Dictionary<string, object> {
                        {"timeSinceStartup",  Time.realtimeSinceStartup}
                    });
            SysUtilsProxy.OpenApp(_afvUrl);
        }
    }
    private void OnAction()
    {
        DoOpenApp();
    }
    protected override void DoAwake()
    {
        string fullVerAppId = AppSettings.instance.appInfo.fullVersionAppId;
        // Ids shorter than nine characters count as unset, and the controller removes itself
        // before it subscribes to anything.
        if (string.IsNullOrEmpty(fullVerAppId) || fullVerAppId.Length < 9)
        {
            Destroy(gameObject);
            return;
        }
        RS_key = new RennoviaAnalyticsKey("fvs", "enable").SetStore().ToString();
        Messenger.AddListener("mg_fvtOpen", OnAction);
        Messenger.AddListener<string, Dictionary<string, object>>("mg_pnsNotification", OnPushOpened);
        _afvUrl = AppSettings.instance.appInfo.GetFullVersionAppUrl();
        if (SysUtilsProxy.AppIsInstalled(_afvUrl))
        {
            StartCoroutine(AsyncTrackApp(frameWaitAsync));
        }
    }

    protected override void DoDestroy()
    {
        // Each listener is removed only when its message still has an entry in the event table.
        if (Messenger.eventTable.ContainsKey("mg_pnsNotification"))
        {
            Messenger.RemoveListener<string, Dictionary<string, object>>("mg_pnsNotification", OnPushOpened);
        }
        if (Messenger.eventTable.ContainsKey("mg_fvtOpen"))
        {
            Messenger.RemoveListener("mg_fvtOpen", OnAction);
        }
        base.DoDestroy();
    }
    void OnApplicationPause(bool pauseStatus)
    {
        // On resume this opens the full version after the same frame wait as at start, so a push
        // notification that brought the app back is checked first.
        if (!pauseStatus)
        {
            StartCoroutine(AsyncTrackApp(frameWaitAsync));
        }
    }
}

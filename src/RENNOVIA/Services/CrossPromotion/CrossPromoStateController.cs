/*
 * Keeps the cross-promotion configuration loaded from the device and replaces it with a server
 * copy when Unity Remote Settings report a different version. DoAwake loads the saved state,
 * starts an update at once and subscribes to RemoteSettings.Updated. Each notification raises a
 * counter, and attempts run one at a time: each reads the version key, downloads the config and
 * swaps _state only once the version matches and the file is saved. GetPromoAppList and
 * GetInappAppList cache the per-language list on the first request and return only not-installed
 * entries, one per app tag. Every stage reports to the config-loading analytics event.
 */
namespace RENNOVIA.Services.CrossPromotion
{

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CrossPromoStateController : GlobalSingletonBehaviour<CrossPromoStateController>
{
    private CrossPromoState _state;
    private UnityEngine.RemoteSettings.UpdatedEventHandler _remoteUpdateHandler;
    private Dictionary<MageAppUILang, List<AppBundleInfo>> _requestedPromoTags;
    private Dictionary<MageAppUILang, List<AppBundleInfo>> _requestedInappTags;
    /// <summary>
    /// Number of Remote Settings notifications received; each earns one update attempt.
    /// </summary>
    private int _receivedRsUpdatedCounter;
    /// <summary>
    /// Number of attempts started; it lags the counter while notifications arrive during a
    /// download.
    /// </summary>
    private int _currentAttempt;
    /// <summary>
    /// Set only by GetPromoAppList, so configUsedVersion is sent at most once per instance.
    /// </summary>
    private bool _sentUsedVersionAnalytics;

    private static AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings
    {
        get
        {
            return AppSettings.instance.promo.crossPromoStateLog;
        }
    }

    public static void Log(params object[] text)
    {
        LogMessage(CrossLogger.MessageType.Info, text);
    }

    public static void LogError(params object[] text)
    {
        LogMessage(CrossLogger.MessageType.Error, text);
    }

    private static void LogWarning(params object[] text)
    {
        LogMessage(CrossLogger.MessageType.Warning, text);
    }

    /// <summary>
    /// The processing switch of crossPromoStateLog silences Log, LogError and LogWarning together.
    /// </summary>
    private static void LogMessage(CrossLogger.MessageType msgType, params object[] text)
    {
        if(!_logSettings.processing.enabled)
        {
            return;
        }
        CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor, "CrossPromoState", text);
    }

    /// <summary>
    /// True while an attempt runs; notifications received meanwhile only raise the counter and are
    /// picked up when it finishes.
    /// </summary>
    public bool waitingForUpdate { get; private set; }

    /// <summary>
    /// Drops installed apps and keeps the first entry per appTag. Example: A (installed), B, B2
    /// (tag B), C gives B, C.
    /// </summary>
    private static List<AppBundleInfo> SelectNotInstalled(List<AppBundleInfo> source)
    {
        return source
            .Where(t => !t.isInstalled)
            .GroupBy(x => x.appTag)
            .Select(g => g.First())
            .ToList();
    }

    public List<AppBundleInfo> GetPromoAppList(MageAppUILang lang)
    {
        if(_requestedPromoTags == null)
        {
            _requestedPromoTags = new Dictionary<MageAppUILang, List<AppBundleInfo>>();
        }

        List<AppBundleInfo> result = new List<AppBundleInfo>();
        // The cached list is filtered again on every call, so apps installed since the first
        // request drop out. A state replaced by a later update does not change languages already
        // cached.
        if(_requestedPromoTags.ContainsKey(lang))
        {
            return SelectNotInstalled(_requestedPromoTags[lang]);
        }

        if(_state != null)
        {
            List<AppBundleInfo> tags = _state.GetPromoTagsListForLanguage(lang);
            if(tags != null)
            {
                result = SelectNotInstalled(tags);
            }
        }
        // An empty list is cached when there is no state or no tags, so later calls for this
        // language also return empty.
        _requestedPromoTags.Add(lang, result);

        if(AppSettings.instance.promo.promoUsageLog.processing.enabled)
        {
            CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.promoUsageLog.processing.messageColor, "CrossPromoState", "using v ", _state.codeVersion, " in bundle loading.");
        }
        else
        {
            Log("using v ", _state.codeVersion, " in bundle loading.");
        }

        if(!_sentUsedVersionAnalytics)
        {
            _sentUsedVersionAnalytics = true;
            SendConfigVersionAnalytics("configUsedVersion");
        }
        return result;
    }

    public List<AppBundleInfo> GetInappAppList(MageAppUILang lang)
    {
        if(_requestedInappTags == null)
        {
            _requestedInappTags = new Dictionary<MageAppUILang, List<AppBundleInfo>>();
        }

        List<AppBundleInfo> result = new List<AppBundleInfo>();
        if(_requestedInappTags.ContainsKey(lang))
        {
            return SelectNotInstalled(_requestedInappTags[lang]);
        }

        if(_state != null)
        {
            List<AppBundleInfo> tags = _state.GetInappTagsListForLanguage(lang);
            if(tags != null)
            {
                result = SelectNotInstalled(tags);
            }
        }
        _requestedInappTags.Add(lang, result);

        if(AppSettings.instance.promo.inappBannerUsageLog.processing.enabled)
        {
            CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.inappBannerUsageLog.processing.messageColor, "CrossPromoState", "using v ", _state.codeVersion, " in in app banner loading.");
        }
        else
        {
            Log("using v ", _state.codeVersion, " in in app banner loading.");
        }
        return result;
    }

    public string GetBannerBundleName(string appTag, MageAppUILang lang)
    {
        return _state.GetBannerBundleName(appTag, lang);
    }

    /// <summary>
    /// Runs once from DoAwake and then on every RemoteSettings.Updated event.
    /// </summary>
    private void HandleRemoteUpdate()
    {
        _receivedRsUpdatedCounter++;
        SendStageAnalytics("rsRequest", _receivedRsUpdatedCounter);
        if(waitingForUpdate)
        {
            return;
        }
        TryToProcessRemoteUpdate();
    }

    /// <summary>
    /// Drives the sequential loop, since each finished attempt calls back here. Example: one
    /// notification at awake, two more during attempt 1; attempts 2 and 3 then follow in turn, and
    /// after 3 the check 3 &lt; 3 fails, so waitingForUpdate becomes false.
    /// </summary>
    private void TryToProcessRemoteUpdate()
    {
        waitingForUpdate = false;
        if(_currentAttempt < _receivedRsUpdatedCounter)
        {
            waitingForUpdate = true;
            PerformRemoteUpdateAttempt(++_currentAttempt);
        }
    }

    private void PerformRemoteUpdateAttempt(int attempt)
    {
        string key = CPRemoteSettings.configVersionKey;
        // Each early exit goes back through TryToProcessRemoteUpdate so that queued notifications
        // still get their attempt.
        if(!UnityEngine.RemoteSettings.HasKey(key))
        {
            LogWarning("Remote Settings update failed; can not find key ", key, ". No further actions required.");
            SendRSNoUpdateAnalytics("noKey", attempt);
            TryToProcessRemoteUpdate();
            return;
        }

        int codeVer = UnityEngine.RemoteSettings.GetInt(key);
        if(codeVer <= 0)
        {
            LogWarning("Remote Settings update failed; can not process value. Key = ", key, ". No further actions required.");
            SendRSNoUpdateAnalytics("wrongValue", attempt);
            TryToProcessRemoteUpdate();
            return;
        }

        // A matching version needs no download.
        if(codeVer == _state.codeVersion)
        {
            Log("received Remote Settings update. Key = ", key, ", value = ", codeVer, ". Value is the same as the one saved previously, no further actions required.");
            SendRSNoUpdateAnalytics("sameValue", attempt);
            TryToProcessRemoteUpdate();
            return;
        }

        Log("received Remote Settings update. Key = ", key, ", value = ", codeVer, ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update.");

        // The shared config flag defaults to false. Shared config builds the URL with an empty app
        // tag, stand-alone with this app's tag.
        bool useShared = UnityEngine.RemoteSettings.GetBool(CPRemoteSettings.useSharedConfigKey, false);
        string url = useShared ? CrossPromoState.BuildRemoteUri(string.Empty) : CrossPromoState.BuildRemoteUri(AppSettings.instance.appInfo.appTag);
        string storage = CrossStorageUtils.GetCurrentStorageType();

        Log("requesting ", useShared ? "shared" : "stand-alone", " config from ", storage, " server at ", url);
        SendStageAnalytics("configRequest", attempt, codeVer, storage);

        // The callback handles the response and only then resumes the loop, so waitingForUpdate
        // stays true for the whole download.
        RENNOVIA.FileStorage.FileLoader.GetTextBlob(RENNOVIA.FileStorage.FileLoader.LoadSet.CROSS_PROMO, (RESTClient.RestResponse response) => {
            ProcessRequestResponce(response, attempt, codeVer);
            TryToProcessRemoteUpdate();
        }, url);
    }

    /// <summary>
    /// Checks, in order, a transport error, a parse failure, a version differing from the Remote
    /// Settings value and a failed save. Only a response passing all four replaces _state; each
    /// failure sends configFailure with its reason.
    /// </summary>
    private void ProcessRequestResponce(RESTClient.Response response, int attempt, int newCodeVersion)
    {
        string storage = CrossStorageUtils.GetStorageTypeFromUrl(response.Url);
        if(response.IsError)
        {
            LogError("received server responce with error. ", response.ErrorMessage, ". Url: ", response.Url);
            SendConfigFailureEvent(CrossStorageUtils.ParseErrorFromServerResponce(response.StatusCode, response.ErrorMessage), attempt, newCodeVersion, storage);
            return;
        }

        CrossPromoState newState = MgBaseJSONData<CrossPromoState>.CreateFromString(response.Content);
        if(newState == null)
        {
            LogError("received server responce. Can not process file content. Url: ", response.Url);
            SendConfigFailureEvent("parseError", attempt, newCodeVersion, storage);
            return;
        }

        if(newState.codeVersion != newCodeVersion)
        {
            LogWarning("received server responce. Version on server (", newState.codeVersion, ") is different from the requested one (", newCodeVersion, "). Url: ", response.Url);
            SendConfigFailureEvent("versionMismatch", attempt, newCodeVersion, storage);
            return;
        }

        if(!newState.SaveToFile())
        {
            LogError("failed to save new data to the device. Url: ", response.Url);
            SendConfigFailureEvent("saveError", attempt, newCodeVersion, storage);
            return;
        }

        _state = newState;
        Log("successfully updated from server (new version is ", newCodeVersion, ")");
        SendStageAnalytics("configUpdate", attempt, newCodeVersion, storage);
    }

    private void SendConfigVersionAnalytics(string parameter)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(parameter, _state.codeVersion);
        SendAnalytics(data);
    }

    private void SendRSNoUpdateAnalytics(string reason, int attempt)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("rsNoUpdateReason", reason);
        SendStageAnalytics("rsNoUpdate", attempt, data);
    }

    private void SendConfigFailureEvent(string reason, int attempt, int version, string server)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("configFailureReason", reason);
        SendStageAnalytics("configFailure", attempt, version, server, data);
    }

    /// <summary>
    /// The two overloads layer keys onto one dictionary. A failure event, for example, carries
    /// configFailureReason, version, server, stage and attempt.
    /// </summary>
    private void SendStageAnalytics(string stage, int attempt, int version, string server, Dictionary<string, object> otherParams = null)
    {
        Dictionary<string, object> data = otherParams ?? new Dictionary<string, object>();
        data.Add("version", version);
        data.Add("server", server);
        SendStageAnalytics(stage, attempt, data);
    }

    /// <summary>
    /// Changes the given dictionary in place; Dictionary.Add throws if it already holds stage or
    /// attempt.
    /// </summary>
    private void SendStageAnalytics(string stage, int attempt, Dictionary<string, object> otherParams = null)
    {
        Dictionary<string, object> data = otherParams ?? new Dictionary<string, object>();
        data.Add("stage", stage);
        data.Add("attempt", attempt);
        SendAnalytics(data);
    }

    /// <summary>
    /// Every event uses the loadingConfigEvent name; the analytics switch only chooses whether it
    /// is also logged.
    /// </summary>
    private void SendAnalytics(Dictionary<string, object> eventData)
    {
        string eventName = CPAnalytics.loadingConfigEvent;
        if(_logSettings.analytics.enabled)
        {
            CPAnalytics.SendEventAndLog(eventName, eventData, _logSettings.analytics.messageColor);
        }
        else
        {
            CPAnalytics.SendEvent(eventName, eventData);
        }
    }

    protected override void DoAwake()
    {
        // The saved state must be loaded first, because the version check and both list getters
        // read _state.
        _state = CrossPromoState.CreateInstanceFromSavedData();
        SendConfigVersionAnalytics("configSavedVersion");
        HandleRemoteUpdate();
        _remoteUpdateHandler = new UnityEngine.RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);
        UnityEngine.RemoteSettings.Updated += _remoteUpdateHandler;
    }

    /// <summary>
    /// RemoteSettings.Updated is static, so unsubscribing drops its reference to this destroyed
    /// controller.
    /// </summary>
    protected override void DoDestroy()
    {
        if(_remoteUpdateHandler != null)
        {
            UnityEngine.RemoteSettings.Updated -= _remoteUpdateHandler;
        }
    }
}

}

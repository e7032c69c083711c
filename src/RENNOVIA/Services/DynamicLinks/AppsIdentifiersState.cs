/*
 * Keeps the table of cross-promoted apps and uses it to check installs, open an app or its store
 * page, and report analytics. AppsIdentifiersState loads the table from a downloaded file, else a
 * bundled resource, else starts empty; AppsIdentifiersContoller holds it and indexes it by tag.
 * When Remote Settings announce a different config version, the controller downloads, checks,
 * saves and swaps in the new table. Opening an app stores the event in local prefs, so a return on
 * resume or at the next start reports a come-back event within a time limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{
    /// <summary>
    /// One app entry from the config JSON; the serialized fields come from the file and the
    /// non-serialized ones are per-session caches.
    /// </summary>
    [Serializable]
	public class AppIdentifierInfo : MgBaseJSONData<AppIdentifierInfo>
	{
		[SerializeField] private string _tag;
		[SerializeField] private string _googlePackageName;
		[SerializeField] private string _amazonPackageName;
		[SerializeField] private string _appleId;

		[NonSerialized] private bool _isInstalled;
		[NonSerialized] private bool _firstRequest = true;
		/// <summary>
		/// PUBLISHER doubles as the "not yet worked out" marker for the brand cache.
		/// </summary>
		[NonSerialized] private MageAppBrand _brand = MageAppBrand.PUBLISHER; // cached


		public string tag { get { return _tag; } }
		public MageAppBrand brand
		{
			get
			{
				// Brand is worked out from the tag prefix once: "wow..." gives TALNETOR,
				// "beldero..." gives BELDERO, any other non-empty tag MAGE; an empty tag leaves
				// PUBLISHER and is rechecked on each read.
				if (_brand == MageAppBrand.PUBLISHER && !string.IsNullOrEmpty(_tag))
				{
					if (_tag.StartsWith("wow", StringComparison.Ordinal))       { _brand = MageAppBrand.TALNETOR; }
					else if (_tag.StartsWith("beldero", StringComparison.Ordinal)) { _brand = MageAppBrand.BELDERO; }
					else                                                        { _brand = MageAppBrand.MAGE; }
				}
				return _brand;
			}
		}

		/// <summary>
		/// The Google package name is the identity used for install checks, launching and store
		/// links; an entry without one has no current-platform entry.
		/// </summary>
		public string appId { get { return _googlePackageName; } }
		public bool hasCurrentPlatformEntry { get { return !string.IsNullOrEmpty(_googlePackageName); } }


		public bool IsInstalled(bool forceCheck)
		{
			// The first call always asks the device; later calls reuse the cached answer unless
			// forceCheck is set.
			if (_firstRequest || forceCheck)
			{
				_isInstalled = MgCommonUtils.IsAppInstalled(appId);
				_firstRequest = false;
			}
			return _isInstalled;
		}
	}

    [Serializable]
    public class AppsIdentifiersState : MgBaseJSONData<AppsIdentifiersState>
    {
	    /// <summary>
	    /// Part of the asset name, so changing it points both the local and remote paths at a
	    /// different file, e.g. "appsidentifiersstate-2.json".
	    /// </summary>
	    private const     int    _revision      = 2;
	    private const     string _nestedFolder  = "svc-dynamic-links";
	    private static    string _localUri;
	    private static    string _remoteUri;
	    private static    string __assetName;


	    public static string localUri
	    {
		    get
		    {
			    // Downloaded copy under persistentDataPath/svc-dynamic-links/; built once and
			    // cached.
			    if (_localUri == null) { _localUri = Application.persistentDataPath + "/" + _nestedFolder + "/" + _assetName + ".json"; }
			    return _localUri;
		    }
	    }

	    public static string remoteUri
	    {
		    get
		    {
			    // Built from the storage client's config container under "/release/", with the
			    // same file name as the local copy.
			    if (string.IsNullOrEmpty(_remoteUri)) { _remoteUri = RENNOVIA.FileStorage.Client.AppConfigContainer + "/release/" + _assetName + ".json"; }
			    return _remoteUri;
		    }
	    }

	    private static string _assetName { get { return __assetName ?? (__assetName = "appsidentifiersstate-" + _revision.ToString()); } }


	    [SerializeField] private int _codeVersion;
	    [SerializeField] private string _schemaVersion = "20180124";
	    [SerializeField] private List<AppIdentifierInfo> _identifiers = new List<AppIdentifierInfo>();

        [NonSerialized] private Dictionary<string, AppIdentifierInfo> _tagIdentifiers;



        public static AppsIdentifiersState CreateInstanceFromSavedData()
        {
            AppsIdentifiersState instance = null;

            string path = localUri;
            // A downloaded file wins over the bundled one, so updates saved by the controller
            // survive restarts.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                instance = CreateFromFile(path);
            }

            if (instance == null)
            {
	            // Resources paths leave out the extension; path is reused in the log below, so the
	            // log names the source that was used.
	            path = _nestedFolder + "/" + _assetName;
                TextAsset dataResource = Resources.Load<TextAsset>(path);
                if (dataResource != null && !string.IsNullOrEmpty(dataResource.text))
                {
                    instance = CreateFromString(dataResource.text);
                }
            }

            if (instance == null)
            {
                CrossLogger.LogErrorMsg("AppsIdentifiersState", "can not find source file; init empty instance, v 0");
                // Empty fallback with version 0, so any positive remote version triggers a
                // download.
                return new AppsIdentifiersState();
            }

	        AppsIdentifiersContoller.Log("init v ", instance.codeVersion, " from ", path);

            return instance;
        }

		public List<AppIdentifierInfo> identifiers                   { get { return _identifiers; } }

		public Dictionary<string, AppIdentifierInfo> tagIdentifiers
		{
			get {
				// Built on first use and not rebuilt, so later edits to the identifiers list are
				// not seen; a duplicate or null tag makes Dictionary.Add throw.
				if (_tagIdentifiers == null)
				{
					_tagIdentifiers = new Dictionary<string, AppIdentifierInfo>();
					for (int i = 0; i < _identifiers.Count; i++) { _tagIdentifiers.Add(_identifiers[i].tag, _identifiers[i]); }
				}
				return _tagIdentifiers;
			}
		}

		public int                                    codeVersion    { get { return _codeVersion; } }

		public bool SaveToFile()
		{
			string folderPath = Application.persistentDataPath + "/" + _nestedFolder;
			// The folder is created first so the file can be written under it.
			if (!Directory.Exists(folderPath)) { Directory.CreateDirectory(folderPath); }
			return SaveToFile(localUri, true);
		}
    }

    public class AppsIdentifiersContoller : GlobalSingletonBehaviour<AppsIdentifiersContoller>
    {
	    /// <summary>
	    /// Paid builds use the free tag plus this suffix, e.g. "myapp" and "myapp-paid".
	    /// </summary>
	    private const string _paidAppSuffix = "-paid";

	    /// <summary>
	    /// Chooses which come-back action is reported; the field defaults to StorePage, which is
	    /// what a report sent from DoAwake after a restart uses.
	    /// </summary>
	    private enum ComeBackSource
	    {
		    StorePage,
		    StoreApp,
		    InstalledApp
	    }

	    private AppsIdentifiersState                    _state;
	    private RemoteSettings.UpdatedEventHandler      _remoteUpdateHandler;
	    private bool                                    _waitForComeBack;
	    private ComeBackSource                          _comeBackSource;
	    private bool                                    _waitForStorePageToBeClosed;
	    private bool                                    _applicationIsPaused;
	    private Dictionary<string, AppIdentifierInfo>   _tagAppsInfo = new Dictionary<string, AppIdentifierInfo>();
		/// <summary>
		/// Local-prefs keys for the last open action; they are empty until DoAwake creates them.
		/// </summary>
		private string                                  _openLinkEventPrefsKey = string.Empty;
		private string                                  _openLinkAppPrefsKey = string.Empty;
		private string                                  _openLinkTagPrefsKey = string.Empty;
		private string                                  _openLinkTimePrefsKey = string.Empty;

	    public static void Log(params object[] text) { LogMessage(CrossLogger.MessageType.Info, text); }
	    public static void LogError(params object[] text) { LogMessage(CrossLogger.MessageType.Error, text); }
	    private static void LogWarning(params object[] text) { LogMessage(CrossLogger.MessageType.Warning, text); }
	    private static void LogMessage(CrossLogger.MessageType msgType, params object[] text)
		{
			// All these logs are silent unless enabled in AppSettings.
			if (!AppSettings.instance.promo.appIdentifiersStateLog.enabled) { return; }
			CrossLogger.LogMsg(msgType, AppSettings.instance.promo.appIdentifiersStateLog.messageColor, "AppsIdentifiersState", text);
	    }


	    public bool HasCurrentPlatformEntry(string appTag)
	    {
		    AppIdentifierInfo appIdentifierInfo;
		    return TryGetAppEntryByTag(appTag, out appIdentifierInfo) && appIdentifierInfo.hasCurrentPlatformEntry;
	    }

		public bool IsInstalled(string appTag, bool forceCheck = true)
		{
			AppIdentifierInfo appIdentifierInfo = null;
			// The paid build is checked first, then the tag itself; a tag already ending in
			// "-paid" maps to an empty paid tag, so only the second check can match.
			if (TryGetAppEntryByTag(GetTagOfPaidVersionOfTheApp(appTag), out appIdentifierInfo) && appIdentifierInfo.IsInstalled(forceCheck)) { return true; }
			if (TryGetAppEntryByTag(appTag, out appIdentifierInfo) && appIdentifierInfo.IsInstalled(forceCheck)) { return true; }
			return false;
		}

	    public bool OpenApp(string appTag, string analyticsEventName, MageAppReferalsSource referalsSource)
	    {
		    if (string.IsNullOrEmpty(appTag)) { return false; }

		    SendAnalytics(analyticsEventName, "request", appTag, appTag);

		    AppIdentifierInfo appIdentifierInfo;
		    // Order: installed paid build, installed free build, then the store page for the free
		    // build; install status here comes from the cache, not a fresh check.
		    if (TryGetAppEntryByTag(GetTagOfPaidVersionOfTheApp(appTag), out appIdentifierInfo) && TryOpenInstalledApp(appIdentifierInfo, appTag, analyticsEventName)) { return true; }

		    if (TryGetAppEntryByTag(appTag, out appIdentifierInfo))
		    {
			    if (TryOpenInstalledApp(appIdentifierInfo, appTag, analyticsEventName)) { return true; }

			    // Returns true even though only the store was opened; the flags make the next
			    // resume send "comeBackStore".
			    _waitForComeBack = true;
			    _comeBackSource = ComeBackSource.StoreApp;
			    _waitForStorePageToBeClosed = false;
			    SendAnalytics(analyticsEventName, "openStore", appTag, appTag);
			    Application.OpenURL(MgCommonUtils.GetAppStoreUri(appIdentifierInfo.appId, referalsSource));
			    return true;
		    }

		    SendAnalytics(analyticsEventName, "requestFailed", appTag, appTag);
		    return false;
	    }

        public AppIdentifierInfo GetAppIdentifierInfoByTag(string appTag) { AppIdentifierInfo info; return !TryGetAppEntryByTag(appTag, out info) ? null : info; }
        public AppIdentifierInfo GetAppIdentifierInfoByID(string appId)   { return GetAppEntryById(appId); }

        public List<AppIdentifierInfo> GetAppIdentifiers()
		{
			return _state == null ? new List<AppIdentifierInfo>() : _state.identifiers;
		}

		public void SendAnalytics(string eventName, string action, string appKey, string tagKey)
		{
			Dictionary<string, object> customFields = new Dictionary<string, object>
			{
				{ "action",   action },
				{ "app",      appKey },
				{ "tag",      tagKey }
			};
			// An in-app banner event with its own log enabled uses that log's color; otherwise the
			// general promo log is used if enabled, else the event is sent without logging.
			if (eventName == CPAnalytics.bannerInappEvent && AppSettings.instance.promo.inappBannerUsageLog.analytics.enabled)
			{
				CPAnalytics.SendEventAndLog(eventName, customFields, AppSettings.instance.promo.inappBannerUsageLog.analytics.messageColor);
			}
			else if (AppSettings.instance.promo.promoUsageLog.analytics.enabled)
			{
				CPAnalytics.SendEventAndLog(eventName, customFields, AppSettings.instance.promo.promoUsageLog.analytics.messageColor);
			}
			else
			{
				CPAnalytics.SendEvent(eventName, customFields);
			}

			// Only "openApp" and "openStore" contain "open", so only they record the event, app,
			// tag and time; "request" and the "comeBack..." actions leave the saved record alone.
			if (!action.Contains("open")) { return; }
			RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.SetString(_openLinkEventPrefsKey, eventName, false);
			RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.SetString(_openLinkAppPrefsKey, appKey, false);
			RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.SetString(_openLinkTagPrefsKey, tagKey, false);
			RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.SetCurrentTimeOffset(_openLinkTimePrefsKey, false);
			// Written to file right away so the record can still be read by DoAwake if the game
			// restarts while the other app is in front.
			RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.TriggerSaveToFile();
		}

	    private void HandleRemoteUpdate()
	    {
		    string key = AnalyticsKey.Create(new RennoviaAnalyticsKey("ai", "configVersion"));
		    if (!RemoteSettings.HasKey(key)) { LogWarning("Remote Settings update failed; can not find key ", key, ". No further actions required."); return; }

		    int codeVer = RemoteSettings.GetInt(key);
		    // Missing or non-positive values are ignored and the current table stays.
		    if (codeVer <= 0) { LogWarning("Remote Settings update failed; can not process value. Key = ", key, ". No further actions required."); return; }

		    // Any other positive value, lower or higher, leads to a download; the version is
		    // captured in the callback so the reply can be checked against it.
		    if (codeVer == _state.codeVersion) { Log("received Remote Settings update. Key = ", key, ", value = ", codeVer, ". Value is the same as the one saved previously, no further actions required."); return; }

		    Log("received Remote Settings update. Key = ", key, ", value = ", codeVer, ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update.");
		    Log("requesting config from ", CrossStorageUtils.GetCurrentStorageType(), " server at ", AppsIdentifiersState.remoteUri);
		    RENNOVIA.FileStorage.FileLoader.GetTextBlob(RENNOVIA.FileStorage.FileLoader.LoadSet.CROSS_PROMO, x => ProcessRequestResponce(x, codeVer), AppsIdentifiersState.remoteUri);
	    }

	    private void ProcessRequestResponce(RESTClient.RestResponse response, int newCodeVersion)
	    {
		    if (response.IsError) { LogError("received server responce with error. ", response.ErrorMessage, ". Url: ", response.Url); return; }

		    var newState = AppsIdentifiersState.CreateFromString(response.Content);
		    if (newState == null) { LogError("received server responce. Can not process file content. Url: ", response.Url); return; }

		    // A file whose version differs from the announced one is dropped, leaving the current
		    // table.
		    if (newState.codeVersion != newCodeVersion) { LogWarning("received server responce. Version on server (", newState.codeVersion, ") is different from the requested one (", newCodeVersion, "). Url: ", response.Url); return; }

		    // Saving comes before the swap, so the in-memory table only changes once the new file
		    // will also be loaded on the next start.
		    if (!newState.SaveToFile()) { LogError("failed to save new data to the device. Url: ", response.Url); return; }

		    _state = newState;
		    UpdateAppLinks();
		    Log("successfully updated from server (new version is ", newCodeVersion, ")");
	    }

	    private void UpdateAppLinks()
	    {
		    if (_state == null) { return; }

		    _tagAppsInfo = _state.tagIdentifiers;
		    AppSettings.AppInformation appInfo = AppSettings.instance.appInfo;
		    // If settings lack this game's tag, it is filled in by finding the entry whose package
		    // name equals the game's app id.
		    if (string.IsNullOrEmpty(appInfo.appTag))
		    {
			    AppIdentifierInfo info = GetAppEntryById(appInfo.appId);
			    if (info != null) { appInfo.UpdateAppTag(info.tag); }
		    }
	    }

	    /// <summary>
	    /// Linear search over the entries, returning the first with a matching package name, or
	    /// null.
	    /// </summary>
	    private AppIdentifierInfo GetAppEntryById(string appId) { return string.IsNullOrEmpty(appId) ? null : _tagAppsInfo.Values.FirstOrDefault(x => x.appId == appId); }

	    private bool TryGetAppEntryByTag(string appTag, out AppIdentifierInfo info)
	    {
		    info = null;
		    return !string.IsNullOrEmpty(appTag) && _tagAppsInfo.TryGetValue(appTag, out info);
	    }

	    private string GetTagOfPaidVersionOfTheApp(string liteVersionTag)
	    {
		    // An empty or already paid tag gives an empty string, which no lookup matches.
		    return string.IsNullOrEmpty(liteVersionTag) || liteVersionTag.EndsWith(_paidAppSuffix, StringComparison.Ordinal) ?
			    string.Empty : liteVersionTag + _paidAppSuffix;
	    }

	    private bool TryOpenInstalledApp(AppIdentifierInfo appInfo, string tagKey, string analyticsEventName)
		{
			if (appInfo == null || !appInfo.IsInstalled(false)) { return false; }

			_waitForComeBack = true;
			_comeBackSource = ComeBackSource.InstalledApp;
			_waitForStorePageToBeClosed = false;
			// App key is the entry's own tag, which may be the paid one, while the tag key stays
			// the requested tag.
			SendAnalytics(analyticsEventName, "openApp", appInfo.tag, tagKey);
			SysUtilsProxy.OpenApp(MgCommonUtils.GetAppLocalUri(appInfo.appId), false);
			return true;
		}

	    private void SendComeBackAnalytics()
	    {
		    _waitForComeBack = false;
		    if (RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.HasKey(_openLinkEventPrefsKey, false))
		    {
			    string evName = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.GetString(_openLinkEventPrefsKey, string.Empty, false);
			    string appKey = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.GetString(_openLinkAppPrefsKey, string.Empty, false);
			    string tagKey = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.GetString(_openLinkTagPrefsKey, string.Empty, false);
			    // A missing time defaults to now, so elapsed time is about zero and counts as
			    // within the limit.
			    DateTimeOffset time = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.GetTimeOffset(_openLinkTimePrefsKey, DateTimeOffset.Now, false);
			    var timeSince = DateTimeOffset.UtcNow.Subtract(time);
			    // The limit comes from Remote Settings, 600 seconds by default; e.g. returning
			    // after 300 seconds reports, after 900 seconds does not.
			    if (timeSince.TotalSeconds < RemoteSettings.GetInt(CPRemoteSettings.bannerComeBackTimeKey, 600))
			    {
				    string action = string.Empty;
				    switch (_comeBackSource)
				    {
					    case ComeBackSource.StorePage:   action = "comeBackStorePage"; break;
					    case ComeBackSource.StoreApp:    action = "comeBackStore"; break;
					    case ComeBackSource.InstalledApp:action = "comeBackApp"; break;
				    }
				    SendAnalytics(evName, action, appKey, tagKey);
			    }

			    // The record is deleted whether or not the event was sent, so each open is
			    // reported at most once.
			    RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.DeleteKey(_openLinkEventPrefsKey, false);
			    RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.DeleteKey(_openLinkAppPrefsKey, false);
			    RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.DeleteKey(_openLinkTagPrefsKey, false);
			    RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.DeleteKey(_openLinkTimePrefsKey, false);
			    RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.TriggerSaveToFile();
		    }
	    }


	    protected override void DoAwake()
        {
            // The table and index are loaded, then the prefs keys are created, and only then can
            // the saved open record be checked.
            _state = AppsIdentifiersState.CreateInstanceFromSavedData();
            UpdateAppLinks();

	        string saveKeyPrefix = "openLink";
			_openLinkEventPrefsKey = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.CreateKey(saveKeyPrefix + "Event");
			_openLinkAppPrefsKey = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.CreateKey(saveKeyPrefix + "App");
			_openLinkTagPrefsKey = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.CreateKey(saveKeyPrefix + "Tag");
			_openLinkTimePrefsKey = RENNOVIA.Services.CrossPromotion.CPMgLocalPrefs.CreateKey(saveKeyPrefix + "Time");

	        SendComeBackAnalytics();

            _remoteUpdateHandler = HandleRemoteUpdate;
            RemoteSettings.Updated += _remoteUpdateHandler;
        }

        private void OnApplicationPause(bool pause)
        {
            _applicationIsPaused = pause;
            // A resume after opening another app or the store reports the come-back, unless
            // waiting for a store page to close.
            if (!pause && _waitForComeBack && !_waitForStorePageToBeClosed) { SendComeBackAnalytics(); }
        }

        protected override void DoDestroy()
        {
            if (_remoteUpdateHandler != null) { RemoteSettings.Updated -= _remoteUpdateHandler; }
        }
    }
}

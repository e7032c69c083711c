/*
 * Shows a one-time cross-promotion banner after the first in-app purchase, loading a banner prefab
 * for the current UI language in the background. Run records the purchased product once in local
 * prefs, starts a seconds timer and starts loading. RequestBanner later returns a shown copy if
 * the current language's banner has finished loading, then disables display for good. Each
 * language's LangDataSet walks its app list, skipping installed apps and asking the bundle manager
 * for one banner at a time until one arrives or the list runs out. Language changes restart
 * loading, and once the shown copy is gone every loaded banner is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion {
    public class CrossInAppBannerLoader : MonoBehaviour {

        const string _prefsKeyPrefix = "banner.inapp.";
        /// <summary>
        /// Each prefs key is built by CPMgLocalPrefs.CreateKey on first use and cached in its
        /// backing field.
        /// </summary>
        string _productNamePrefsKey {
            get {
                if (string.IsNullOrEmpty(__productNamePrefsKey)) {
                    __productNamePrefsKey = CPMgLocalPrefs.CreateKey(_prefsKeyPrefix + "product");
                }
                return __productNamePrefsKey;
            }
        }
        string __productNamePrefsKey;

        string _bannerIsDisabledPrefsKey {
            get {
                if (string.IsNullOrEmpty(__bannerIsDisabledPrefsKey)) {
                    __bannerIsDisabledPrefsKey = CPMgLocalPrefs.CreateKey(_prefsKeyPrefix + "disabled");
                }
                return __bannerIsDisabledPrefsKey;
            }
        }
        string __bannerIsDisabledPrefsKey;

        string _timerPrefsKey {
            get {
                if (string.IsNullOrEmpty(__timerPrefsKey)) {
                    __timerPrefsKey = CPMgLocalPrefs.CreateKey(_prefsKeyPrefix + "timer");
                }
                return __timerPrefsKey;
            }
        }
        string __timerPrefsKey;

        AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings { get { return AppSettings.instance.promo.inappBannerUsageLog; } }

        /// <summary>
        /// Copy returned by the last RequestBanner; WaitAndRelease waits for it to compare as null
        /// before destroying the loaded banners.
        /// </summary>
        PromoBannerCopy _activeBannerCopy;
        /// <summary>
        /// One loading state per language; entries are created by LoadBanner and never removed.
        /// </summary>
        Dictionary<MageAppUILang, LangDataSet> _loadingData = new Dictionary<MageAppUILang, LangDataSet>();

        /// <summary>
        /// _seconds counts whole seconds since the purchase, is persisted in PlayerPrefs and is
        /// reported with the shown banner; _ticker collects frame time up to one second.
        /// </summary>
        int _seconds;
        float _ticker;
        bool _runTimer;

        /// <summary>
        /// Set once a banner request has been satisfied; from then on RunLoader and RequestBanner
        /// do nothing.
        /// </summary>
        public bool bannerDisplayIsDisabled {
            get {
                return CPMgLocalPrefs.GetBool(_bannerIsDisabledPrefsKey, false);
            }
        }


        // public:
        public void Prewarm() {
            // Starts loading for the current language before any purchase, unless display is
            // already disabled.
            RunLoader();
        }


        /// <summary>
        /// Only the first product is registered: once a name is stored, every later call is logged
        /// as an error and changes nothing, including the timer.
        /// </summary>
        public void Run(string productName) {
            string registeredProduct = CPMgLocalPrefs.GetString(_productNamePrefsKey, string.Empty);
            if (string.IsNullOrEmpty(registeredProduct)) {
                Log("Registered inapp purchase! Product = ", productName);
                CPMgLocalPrefs.SetString(_productNamePrefsKey, productName);
                // Saved at once so the registration survives a restart.
                CPMgLocalPrefs.TriggerSaveToFile();

                SendActionAnalytics(productName, "buy");

                _runTimer = true;

                RunLoader();
                return;
            }

            LogError(
                "Can not register purchase of product ",
                productName,
                " because product ",
                registeredProduct,
                " was registered first. Only one purchase can be processed."
            );
        }

        public PromoBannerCopy RequestBanner() {
            Log("Request banner for current language (", GlobalSingletonBehaviour<AppState>.instance.currentLangStr, ")");
            // A banner is returned only when display is still enabled, a purchase is registered
            // and the current language's loading has completed.
            if (bannerDisplayIsDisabled) {
                Log("Can not show banner bacause its display is disabled (it has been shown already).");
                return null;
            }

            string registeredProduct = CPMgLocalPrefs.GetString(_productNamePrefsKey, string.Empty);
            if (string.IsNullOrEmpty(registeredProduct)) {
                LogError("Can not show banner because no inapp purchase was registered!");
                return null;
            }

            MageAppUILang lang = GlobalSingletonBehaviour<AppState>.instance.currentLang;
            // An unknown language starts loading now; the caller gets null and has to ask again
            // later.
            if (!_loadingData.ContainsKey(lang)) {
                Log("Banner for this language (", lang, ")  is unavalilable as of now (this language is new to the loader), but we'll requset its download immediately.");
                LoadBanner(lang);
                return null;
            }

            if (!_loadingData[lang].isCompleted) {
                Log("Banner for this language (", lang, ")  is unavailable as of now, but we'll keep loading.");
                return null;
            }

            // Display is disabled before the result is known, so even a request that finds no
            // suitable banner uses up the single showing.
            CPMgLocalPrefs.SetBool(_bannerIsDisabledPrefsKey, true);
            CPMgLocalPrefs.TriggerSaveToFile();

            _runTimer = false;
            // ShowInAppBanner may return null, which is reported as noApps.
            _activeBannerCopy = _loadingData[lang].banner != null  ?  _loadingData[lang].banner.ShowInAppBanner()  :  null;

            if (_activeBannerCopy != null) {
                Log("Satisfying banner request: banner " + _loadingData[lang].banner.appTag + " will be shown");
                SendAnalytics(registeredProduct, new Dictionary<string, object>() {
                    { "tag", _loadingData[lang].banner.appTag},
                    { "timer", _seconds.ToString()}
                });
            } else {
                Log("Satisfying banner request: no banner is suitable, so we can't show anything");
                SendActionAnalytics(registeredProduct, "noApps");
            }

            // Loaded banners are freed only after the shown copy is gone.
            StartCoroutine(WaitAndRelease());

            // Unsubscribing stops language changes from starting further loads after the banner
            // has been used.
            GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged -= OnAppLanguageChanged;

            return _activeBannerCopy;
        }


        // loader:
        void RunLoader() {
            Log("Run loader for current language (", GlobalSingletonBehaviour<AppState>.instance.currentLangStr, ")");
            if (bannerDisplayIsDisabled) {
                Log("Banner display is disabled (it has been shown already).");
                return;
            }

            LoadBanner(GlobalSingletonBehaviour<AppState>.instance.currentLang);
        }

        /// <summary>
        /// Advances one language by at most one app per call; a failed download calls back in here
        /// to try the next app.
        /// </summary>
        void LoadBanner(MageAppUILang lang) {
            Log("Request banner loading for ", lang, "language");

            if (!_loadingData.ContainsKey(lang)) {
                _loadingData.Add(lang, new LangDataSet(lang));
            }

            // isCompleted is true once a banner is stored or the app list is used up.
            if (_loadingData[lang].isCompleted) {
                Log("Loading process for", lang, " language is completed. Banner ",
                    _loadingData[lang].banner != null ? " was successfully loaded" : " was not loaded");
                return;
            }

            // One app at a time: a second request while the first is loading would skip it.
            if (_loadingData[lang].inProgress && _loadingData[lang].appCounter >= 0) {
                Log("Loading process for", lang, " is running already.");
                return;
            }

            // Reached for a new set (appCounter -1, even though inProgress starts true) or after a
            // failure has cleared inProgress.
            AppBundleInfo nextAppInfo = _loadingData[lang].GetNextApp();
            if (nextAppInfo == null) {
                Log("Loading process for", lang, " failed. Reached end of apps list and did not find any suitable banner");
                return;
            }

            Log("Start loading process for", lang,". Request banner for ", nextAppInfo.appTag);
            _loadingData[lang].inProgress = true;
            // Success and failure return through OnBannerDownload and OnBannerDownloadFailure,
            // which recover the language from the bundle name.
            GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(
                nextAppInfo.GetBannerAssetBundleName(lang),
                OnBannerDownload,
                OnBannerDownloadFailure);
        }

        void OnBannerDownload(PromoPrefabLoadEventArgs args) {
            // Tag and language are parsed from the bundle name, which selects the LangDataSet
            // entry LoadBanner created for that language.
            string tag = StringUtils.GetAppTag(args.bundleName);
            MageAppUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);

            if (_logSettings.processing.enabled) {
                Debug.Log("CP/Inapp banner: Processing loaded banner (" + lang + ", " + tag + ") at " + Time.time);
            }

            string bannerName = StringUtils.GetBannerObjName(tag, lang);
            args.prefab.name = bannerName;

            //create parent hier:
            GameObject bannerWrapper = new GameObject(bannerName);
            CrossUtils.SetParent(bannerWrapper.transform, transform, true);
            CrossUtils.SetParent(args.prefab.transform, bannerWrapper.transform, true);

            //add banner copy script:
            PromoBannerOriginal origin = CrossUtils.SafeAddComponent<PromoBannerOriginal>(bannerWrapper);
            origin.appTag = tag;
            // Storing the banner makes isCompleted true for this language, which ends its loading.
            _loadingData[lang].banner = origin;

            Log("Successfully downloaded banner ", tag, " for ", lang, " language");
        }

        void OnBannerDownloadFailure(PromoPrefabLoadEventArgs args) {
            string tag = StringUtils.GetAppTag(args.bundleName);
            MageAppUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);

            Log("Failed to download banner ", tag, " for ", lang, " language");

            // Clearing inProgress lets the immediate LoadBanner call take the next uninstalled
            // app; with none left, the end of the list is logged and loading stops.
            _loadingData[lang].inProgress = false;
            LoadBanner(lang);
        }

        class LangDataSet {
            public List<AppBundleInfo> appList;
            public int appCounter;
            public bool inProgress;
            public PromoBannerOriginal banner;

            public LangDataSet(MageAppUILang lang) {
                appList = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetInappAppList(lang);
                appCounter = -1;
                inProgress = true;
                banner = null;
            }

            public bool isCompleted {
                get {
                    // With an empty list, a new set is not yet completed (-1 < 0); the first
                    // GetNextApp moves appCounter to 0 and returns null, after which it is.
                    return banner != null  ||  !(appCounter < appList.Count);
                }
            }

            /// <summary>
            /// Example: with apps [installed, not installed] and appCounter -1, the counter moves
            /// to 0, skips the installed app, stops at 1 and returns it; the next call moves to 2
            /// and returns null, leaving appCounter equal to Count.
            /// </summary>
            public AppBundleInfo GetNextApp() {
                while (appCounter < appList.Count) {
                    ++appCounter;
                    if (appCounter < appList.Count && !appList[appCounter].isInstalled) {
                        break;
                    }
                }

                if (appCounter >= appList.Count) {
                    return null;
                }

                return appList[appCounter];
            }
        }

        // coroutine:
        IEnumerator WaitAndRelease() {
            // Polls once per second until the shown copy compares as null.
            while (_activeBannerCopy != null) {
                yield return new WaitForSeconds(1);
            }

            Log("Destroying all loaded banners");
            foreach (KeyValuePair<MageAppUILang, LangDataSet> pair in _loadingData) {
                if (pair.Value.banner != null) {
                    // banner sits on the wrapper object, so this removes the wrapper together with
                    // its prefab.
                    Destroy(pair.Value.banner.gameObject);
                }
            }

            yield break;
        }

        // analytics:
        void SendActionAnalytics(string productName, string action) {
            SendAnalytics(productName, new Dictionary<string, object>() { { "action", action } });
        }

        /// <summary>
        /// Adds the product under the product key, so callers must not put that key in eventData;
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        void SendAnalytics(string productName, Dictionary<string, object> eventData) {
            eventData.Add("product", productName);

            string eventName = CPAnalytics.bannerInappEvent;
            // Both branches send the same event; the first also logs it with the configured color.
            if (_logSettings.analytics.enabled) {
                CPAnalytics.SendEventAndLog(eventName, eventData, _logSettings.analytics.messageColor);
            } else {
                CPAnalytics.SendEvent(eventName, eventData);
            }
        }

        // messaging:
        void Log(params object[] text) {
            LogMessage(CrossLogger.MessageType.Info, text);
        }

        void LogError(params object[] text) {
            LogMessage(CrossLogger.MessageType.Error, text);
        }

        void LogWarning(params object[] text) {
            LogMessage(CrossLogger.MessageType.Warning, text);
        }

        void LogMessage(CrossLogger.MessageType msgType, params object[] text) {
            if (!_logSettings.processing.enabled) {
                return;
            }

            CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor, "CrossInAppBanner", text);
        }

        // timer:
        void Awake() {
            // Subscribed here and unsubscribed in RequestBanner once a banner request has been
            // satisfied.
            GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged += OnAppLanguageChanged;
            // Restores seconds counted in earlier sessions, so the timer keeps counting across
            // restarts.
            _seconds = PlayerPrefs.GetInt(_timerPrefsKey, 0);
        }

        void Update() {
            if (!_runTimer)
                return;

            _ticker += Time.deltaTime;

            // Counts whole seconds; resetting _ticker to 0 discards the part over one second.
            if (_ticker >= 1f)
            {
                _seconds++;
                PlayerPrefs.SetInt(_timerPrefsKey, _seconds);
                _ticker = 0;
            }
        }

        void OnAppLanguageChanged(LanguageChangedEventArgs args) {
            // A change is acted on only when the previous language is not English; loading then
            // restarts for the new current language.
            if (args.PreviousLanguage != MageAppUILang.en) {
                Log("Registered language change");
                RunLoader();
            }
        }
    }
}

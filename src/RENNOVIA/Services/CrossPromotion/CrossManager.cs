/*
 * Coordinates cross-promotion icons for each UI language inside a singleton Unity component.
 * Loaded icon originals are kept in a registry keyed by language. A lazily created loader fills
 * that registry through its download event, and callers receive copies ordered by the state
 * controller's app list. Before each load or query, the registry is pruned against that list, and
 * a language change marks the icons of other languages unused and reloads after a restartable
 * delay. Start waits for remote config, applies delay overrides, prewarms the in-app banner loader
 * and adjusts the bundle cache before setting the initialized flag.
 */
namespace RENNOVIA.Services.CrossPromotion
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Text;
  using UnityEngine;
  using Debug = UnityEngine.Debug;

  public class CrossManager : GlobalSingletonBehaviour<CrossManager>
  {
    /// <summary>
    /// Read from app settings when the component is constructed; Start may replace it with an
    /// integer "load" value from remote settings, and it is used as seconds by WaitForSeconds.
    /// </summary>
    private float _loadNewLangDelay = AppSettings.instance.promo.loadNewLangDelay;
    /// <summary>
    /// Slot counts per language; an entry for MageAppUILang.none acts as the fallback for any
    /// language that has no entry of its own.
    /// </summary>
    private readonly Dictionary<MageAppUILang, int> _numberOfPromosForLang = new Dictionary<MageAppUILang, int>();

    /// <summary>
    /// Snapshot taken by the last CountIconsForCurrentLanguage call; GetIconCopyByIndex indexes
    /// into it, so its indices follow that call's ordering, and it stays null until the first
    /// count.
    /// </summary>
    private List<PromoIconOriginal> _iconOriginals;

    /// <summary>
    /// Registry of loaded originals; an empty list for a language means loading has started, which
    /// stops LoadPromoForLanguage from starting it again.
    /// </summary>
    private Dictionary<MageAppUILang, List<PromoIconOriginal>> _loadedIcons =
        new Dictionary<MageAppUILang, List<PromoIconOriginal>>();

    /// <summary>
    /// Can be replaced by an integer "delete" value from remote settings in Start.
    /// </summary>
    private float _unloadUnusedPromoDelay = AppSettings.instance.promo.unloadUnusedPromoDelay;

    private bool _initialized;
    private CrossBundleManager _bundleManager;
    private CrossLoader _crossLoaderContainer;
    private CrossInAppBannerLoader _inappBannerLoaderContainer;

    #region Public API

    public bool initialized
    {
      get { return _initialized; }
    }

    public float unloadUnusedPromoDelay
    {
      get { return _unloadUnusedPromoDelay; }
    }

    public CrossBundleManager bundleManager
    {
      get
      {
        if (_bundleManager == null)
        {
          _bundleManager = gameObject.AddComponent<CrossBundleManager>();
        }
        return _bundleManager;
      }
    }

    #endregion

    private CrossLoader _crossLoader
    {
      get
      {
        if (_crossLoaderContainer == null)
        {
          _crossLoaderContainer = gameObject.AddComponent<CrossLoader>();
          // Subscribing only where the component is created keeps AddIconToRegistry attached once,
          // so every downloaded icon lands in the registry.
          _crossLoaderContainer.DownloadedIconEvent += AddIconToRegistry;
        }
        return _crossLoaderContainer;
      }
    }

    private CrossInAppBannerLoader _inappBannerLoader
    {
      get
      {
        if (_inappBannerLoaderContainer == null)
        {
          _inappBannerLoaderContainer = CrossUtils.SafeAddComponent<CrossInAppBannerLoader>(gameObject);
        }
        return _inappBannerLoaderContainer;
      }
    }

    private AppSettings.PromoSettings.PromoUsageLog _logSettings
    {
      get { return AppSettings.instance.promo.promoUsageLog; }
    }

    public void SetNumberOfPromosForLanguage(MageAppUILang lang, int numberOfPromos)
    {
      if (!_numberOfPromosForLang.ContainsKey(lang))
      {
        _numberOfPromosForLang.Add(lang, numberOfPromos);
      }
      else
      {
        _numberOfPromosForLang[lang] = numberOfPromos;
      }

      Log("set number of promos for ", lang, " lang: ", _numberOfPromosForLang[lang]);
    }

    public void LoadPromoForCurrentLanguage()
    {
      LoadPromoForLanguage(AppState.instance.currentLang);
    }

    public int CountIconsForCurrentLanguage()
    {
      //check global instance if client has been set up correctly
      GameObject uiContainer = AppState.instance.uiContainer;
      // Stores the filtered, ordered list for later indexed requests, so call this before
      // GetIconCopyByIndex; the returned count is this list's size.
      _iconOriginals = GetOriginalIconsForLanguage(AppState.instance.currentLang);

      // logging -------------
      if (_logSettings.processing.enabled)
      {
        var sb = new StringBuilder();
        sb.Append(_iconOriginals.Count)
            .Append(" icon(s) for ").Append(AppState.instance.currentLang).Append(" language are available.");
        if (_iconOriginals.Count != 0)
        {
          sb.Append(" Here is the list of available apps: ");
          foreach (var icon in _iconOriginals)
          {
            sb.AppendLine().Append("     * ").Append(icon.appTag);
          }
        }
        Log(sb);
      }
      // end logging -------------

      return _iconOriginals.Count;
    }

    /// <summary>
    /// Returns null for a negative index, before any count has been taken, or past the end; for
    /// example, after a count of 3, index 3 logs a warning and yields null.
    /// </summary>
    public PromoIconCopy GetIconCopyByIndex(int index)
    {
      if (index < 0)
      {
        LogError("request icon #", index, ": wrong index!");
        return null;
      }
      if (_iconOriginals == null)
      {
        Log("request icon #", index, ": no icons available!");
        return null;
      }
      if (index >= _iconOriginals.Count)
      {
        LogWarning("request icon #", index, ": can't get it, because there are ", _iconOriginals.Count,
            " icons available.");
        return null;
      }

      // RequestCopy may give null, and that null is passed straight back to the caller.
      PromoIconCopy icon = _iconOriginals[index].RequestCopy();
      if (icon == null)
      {
        LogWarning("request icon #", index, ": icon is unavailable.");
      }
      else
      {
        Log("request icon #", index, ": successful delivery! App = ", icon.appTag, ".");
      }
      return icon;
    }

    public List<PromoIconCopy> GetIconCopiesForCurrentLanguage()
    {
      //check global instance if client has been set up correctly
      GameObject uiContainer = AppState.instance.uiContainer;
      // Unlike the count path, this leaves the stored snapshot untouched, so the indices used by
      // GetIconCopyByIndex do not change.
      List<PromoIconCopy> icons = GetIconsForLanguage(AppState.instance.currentLang);

      // logging -------------
      if (_logSettings.processing.enabled)
      {
        var sb = new StringBuilder();
        sb.Append("returning ").Append(icons.Count)
            .Append(" icon(s) for ").Append(AppState.instance.currentLang).Append(" language.");
        if (icons.Count != 0)
        {
          sb.Append(" Here is the list of available apps: ");
          foreach (var icon in icons)
          {
            sb.AppendLine().Append("     * ").Append(icon.appTag);
          }
        }
        Log(sb);
      }
      // end logging -------------

      return icons;
    }

    public void RemoveAllActiveIcons()
    {
      Log("removing all active icons by request");
      // Removes copies for every language, but the originals stay registered.
      foreach (List<PromoIconOriginal> icons in _loadedIcons.Values)
      {
        foreach (PromoIconOriginal icon in icons)
        {
          if (icon != null)
          {
            icon.RemoveCopy();
          }
        }
      }
    }

    public void ChangedLanguage()
    {
      Log("language change (to ", AppState.instance.currentLangStr, ") registered. Waiting ",
          _loadNewLangDelay, " to load promo for new language.");
      foreach (var pair in _loadedIcons)
      {
        // Icons of the new current language are left as they are; only the other languages' icons
        // are marked unused.
        if (pair.Key != AppState.instance.currentLang)
        {
          foreach (var icon in pair.Value)
          {
            if (icon != null)
            {
              icon.MarkAsUnused();
            }
          }
        }
      }

      // The coroutine was started by name, so stopping it by name restarts the delay; after rapid
      // language changes, only the last one leads to a load.
      StopCoroutine("WaitingForLanguage");
      StartCoroutine("WaitingForLanguage");
    }

    public void RefreshActivePromoBanner()
    {
      // Acts only on the first PromoBannerCopy found in the scene, if there is one.
      var activePromoBanner = FindObjectOfType<PromoBannerCopy>();
      if (activePromoBanner != null)
      {
        activePromoBanner.AdaptToScreenSize();
      }
    }

    public bool isInappBannerEnabled
    {
      get { return !_inappBannerLoader.bannerDisplayIsDisabled; }
    }

    public void RegisterInappPurchase(string productName)
    {
      //check global instance if client has been set up correctly
      GameObject uiContainer = AppState.instance.uiContainer; //getter will throw an exception in case of issue

      _inappBannerLoader.Run(productName);
    }

    public PromoBannerCopy GetInappBannerCopy()
    {
      //check global instance if client has been set up correctly
      GameObject uiContainer = AppState.instance.uiContainer; //getter will throw an exception in case of issue

      return _inappBannerLoader.RequestBanner();
    }

    #region Internal logic

    private IEnumerator WaitingForLanguage()
    {
      yield return new WaitForSeconds(_loadNewLangDelay);
      // Uses the language that is current when the delay ends, not the one current at the change.
      LoadPromoForCurrentLanguage();
    }

    /// <summary>
    /// Prunes the registry. Null entries are dropped, and icons whose appTag is no longer in the
    /// controller's list are unloaded, while the rest keep their order. A language left with no
    /// icons is collected for removal.
    /// </summary>
    private void CheckIconsList()
    {
      var dirtyLangs = new List<MageAppUILang>();
      foreach (var pair in _loadedIcons)
      {
        if (pair.Value == null)
        {
          continue;
        }

        // Works on a copy because pair.Value is cleared and refilled below.
        var loadedItems = new List<PromoIconOriginal>(pair.Value);
        var goodIcons = new List<PromoIconOriginal>();
        // An empty list marks a load in progress, so it is skipped and never marked dirty.
        if (loadedItems.Count == 0)
        {
          continue;
        }

        List<AppBundleInfo> availableTags = GlobalSingletonBehaviour<CrossPromoStateController>.instance
            .GetPromoAppList(pair.Key);

        foreach (var loadedItem in loadedItems)
        {
          if (loadedItem == null)
          {
            continue;
          }
          if (availableTags.FindIndex(tagData => tagData.appTag == loadedItem.appTag) == -1)
          {
            loadedItem.Unload();
            continue;
          }
          goodIcons.Add(loadedItem);
        }
        pair.Value.Clear();
        if (goodIcons.Count != 0)
        {
          pair.Value.AddRange(goodIcons);
        }
        else
        {
          dirtyLangs.Add(pair.Key);
        }
      }

      // Removal happens after the loop because the dictionary cannot change while it is being
      // enumerated.
      foreach (MageAppUILang lang in dirtyLangs)
      {
        // A language is kept if a load has refilled it or if the loader is still running for it,
        // so a download in progress is not dropped.
        if (!_loadedIcons.ContainsKey(lang) || (_loadedIcons[lang].Count != 0) || _crossLoader.IsLoaderRunning(lang))
        {
          continue;
        }
        _loadedIcons.Remove(lang);
        // Clearing the loader's data lets a later LoadPromoForLanguage start this language again.
        _crossLoader.ClearLangData(lang);
      }
    }

    private void LoadPromoForLanguage(MageAppUILang lang)
    {
      CheckIconsList();
      // A language that is already loaded or still loading is not requested again.
      if (_loadedIcons.ContainsKey(lang))
      {
        return;
      }

      // For example, with no entry for a language but none = 4, that language loads 4 places; if
      // neither entry exists, or the count is 0 or less, nothing loads.
      MageAppUILang findLang = !_numberOfPromosForLang.ContainsKey(lang) ? MageAppUILang.none : lang;
      if (!_numberOfPromosForLang.ContainsKey(findLang) || _numberOfPromosForLang[findLang] <= 0)
      {
        LogError("can not load promo for ", lang, " language - number of places is not specified!");
        return;
      }

      Log("start loading promo for ", lang, " language (" + _numberOfPromosForLang[findLang] + " place(s)).");
      // The empty list is registered before the download starts, so repeated calls return early at
      // the check above.
      _loadedIcons.Add(lang, new List<PromoIconOriginal>());
      _crossLoader.RunDownloader(lang, _numberOfPromosForLang[findLang]);
    }

    private List<PromoIconOriginal> GetOriginalIconsForLanguage(MageAppUILang lang)
    {
      // This early return skips pruning when the language was never requested.
      if (_loadedIcons == null || !_loadedIcons.ContainsKey(lang))
      {
        return new List<PromoIconOriginal>();
      }

      // Pruning may remove the language entirely, hence the second check.
      CheckIconsList();
      if (!_loadedIcons.ContainsKey(lang))
      {
        return new List<PromoIconOriginal>();
      }

      var validIcons = new List<PromoIconOriginal>(_loadedIcons[lang]);
      List<AppBundleInfo> availableTags =
          GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetPromoAppList(lang);
      // Only icons that are ready and still listed are kept.
      validIcons.RemoveAll(loadedItem =>
        loadedItem == null || !loadedItem.isReady || availableTags.FindIndex(tagData => tagData.appTag == loadedItem.appTag) == -1);
      // Ordered by position in the app list; for example, with the list [A, B, C] and the icons C
      // and A, the result is A, C.
      validIcons = validIcons.OrderBy(icon => availableTags.FindIndex(item => item.appTag == icon.appTag)).ToList();

      return validIcons;
    }

    private List<PromoIconCopy> GetIconsForLanguage(MageAppUILang lang)
    {
      List<PromoIconOriginal> validIcons = GetOriginalIconsForLanguage(lang);
      var result = new List<PromoIconCopy>();
      foreach (var icon in validIcons)
      {
        if (icon == null)
        {
          continue;
        }
        // Originals that give no copy are skipped, so the result can be shorter than the list of
        // valid originals.
        PromoIconCopy iconCopy = icon.RequestCopy();
        if (iconCopy != null)
        {
          result.Add(iconCopy);
        }
      }
      return result;
    }

    private void AddIconToRegistry(PromoIconOriginal iconCtrlComp)
    {
      if (iconCtrlComp == null)
      {
        return;
      }
      // The entry is created if it is missing, so an icon arriving after its language was pruned
      // registers that language again.
      if (!_loadedIcons.ContainsKey(iconCtrlComp.language))
      {
        _loadedIcons.Add(iconCtrlComp.language, new List<PromoIconOriginal>());
      }
      _loadedIcons[iconCtrlComp.language].Add(iconCtrlComp);
    }

    // --------- Logging
    private void Log(params object[] text)
    {
      LogMessage(CrossLogger.MessageType.Info, text);
    }

    private void LogWarning(params object[] text)
    {
      LogMessage(CrossLogger.MessageType.Warning, text);
    }

    private void LogError(params object[] text)
    {
      LogMessage(CrossLogger.MessageType.Error, text);
    }

    /// <summary>
    /// All three log helpers end here, and they log nothing while processing logs are disabled.
    /// </summary>
    private void LogMessage(CrossLogger.MessageType msgType, params object[] text)
    {
      if (!_logSettings.processing.enabled)
      {
        return;
      }

      CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor, "CrossManager", text);
    }

    //----------------------- monobehaviour events
    protected override void DoAwake()
    {
      // Replaces the field initializer's dictionary, so the registry starts empty on awake.
      _loadedIcons = new Dictionary<MageAppUILang, List<PromoIconOriginal>>();
      transform.position = new Vector3(-10000.0f, -10000.0f, 10000.0f);
      transform.localScale = Vector3.one;
      transform.rotation = Quaternion.identity;
    }

    private IEnumerator Start()
    {
      if (Application.internetReachability != NetworkReachability.NotReachable)
      {
        // WaitWhile continues while either condition holds: if the update ends at 0.3 s the wait
        // still lasts to 1 s, and if it takes 5 s the wait lasts 5 s.
        float maxWaitTime = Time.time + 1.0f; // in case remote config timeouts, init script will wait anyway for some time
        yield return new WaitWhile(() => CrossPromoStateController.instance.waitingForUpdate || (Time.time < maxWaitTime));
      }

      // Only integer strings are accepted; for example, "3" sets 3 seconds, while "2.5" fails to
      // parse and keeps the current setting.
      if (RemoteSettings.HasKey(CPRemoteSettings.langLoadingDelaysKey))
      {
        Dictionary<string, string> delays = CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.langLoadingDelaysKey);
        if (delays.ContainsKey("load"))
        {
          var delay = 0;
          if (int.TryParse(delays["load"], out delay))
            _loadNewLangDelay = delay;
        }

        if (delays.ContainsKey("delete"))
        {
          var delay = 0;
          if (int.TryParse(delays["delete"], out delay))
            _unloadUnusedPromoDelay = delay;
        }
      }

      _inappBannerLoader.Prewarm();

      CPBundleLoadingAnalytics.SendAnalyticsFromPreviousSession();

      if (Caching.cacheCount > 0)
      {
        // Cached bundles are deleted only in debug builds when the remote flag is set; otherwise
        // the expiry is set on the first cache.
        if (Debug.isDebugBuild && RemoteSettings.GetBool(CPRemoteSettings.deleteCachedBundlesKey, false))
        {
          CrossBundleManager.DeleteCachedBundles();
        }
        else
        {
          Cache cache = Caching.GetCacheAt(0);
          if (cache.valid)
          {
            cache.expirationDelay = 604800; //just in case - we don't want to store old cache item more than 7 day
          }
        }
      }

      // Set only after every startup step above, so callers can poll initialized to know that
      // startup has finished.
      _initialized = true;
      Log("init");
    }

    #endregion
  }
}

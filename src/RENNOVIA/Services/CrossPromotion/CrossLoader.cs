/*
 * Each language gets its own coroutine, which waits for the CrossManager to finish initializing
 * and then steps through that language's app list. It issues one icon request, then waits on the
 * busy flag until a download callback clears it. The icon callbacks fill slots and raise
 * DownloadedIconEvent for each built icon. A successful icon then triggers a banner request.
 * ClearLangData removes a language's keys, so the coroutine stops at its next check and later
 * callbacks skip the slot and flag updates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Loads promo icons one at a time per language until the slot count is reached, then fetches
    /// each icon's banner. Per-language state lives in three maps: the running coroutine, a busy
    /// flag and the count of slots used.
    /// </summary>
    public class CrossLoader : MonoBehaviour
    {
        /// <summary>
        /// Busy flag per language: true while an icon request is outstanding. The presence of the
        /// key also marks the language as registered, which is what RunDownloader checks to refuse
        /// a second start.
        /// </summary>
        private readonly Dictionary<MageAppUILang, bool> _requestedLangsLoaderState = new Dictionary<MageAppUILang, bool>();
        /// <summary>
        /// Slots used per language. A successful icon adds one, and so does a failure callback
        /// whose completed is false.
        /// </summary>
        private readonly Dictionary<MageAppUILang, int> _requestedLangsPlacesState = new Dictionary<MageAppUILang, int>();
        private readonly Dictionary<MageAppUILang, Coroutine> _requestedLangsLoaders = new Dictionary<MageAppUILang, Coroutine>();
        public delegate void IconDownloadEventHandler(PromoIconOriginal iconCtrlComp);
        public event IconDownloadEventHandler DownloadedIconEvent;

        /// <summary>
        /// starts the coroutine to load all promos consequentially
        /// </summary>
        public void RunDownloader(MageAppUILang lang, int numberOfPlaces)
        {
            // A zero or negative slot count registers nothing, so a later call with a positive
            // count can still start the language.
            if (numberOfPlaces <= 0) return;
            // If the downloader for this lang is already running, we can't run a new one without causation the problems
            if (_requestedLangsLoaderState.ContainsKey(lang)) return;
            // Both keys are added only after the ContainsKey check, so Add cannot throw here. The
            // flag starts false so the first loop pass does not wait.
            _requestedLangsLoaderState.Add(lang, false);
            _requestedLangsPlacesState.Add(lang, 0);
            _requestedLangsLoaders[lang] = StartCoroutine(LoadAllPromosConsequentially(lang, numberOfPlaces));
        }

        public bool IsLoaderRunning(MageAppUILang lang)
        {
            // Gives false for an unregistered language and true only while an icon request is in
            // flight.
            return _requestedLangsLoaderState != null &&
                   _requestedLangsLoaderState.ContainsKey(lang) &&
                   _requestedLangsLoaderState[lang];
        }

        /// <summary>
        /// Stops the language's running coroutine and removes its entries, which lets RunDownloader
        /// start it again.
        /// </summary>
        public void ClearLangData(MageAppUILang lang)
        {
            if (_requestedLangsLoaders.ContainsKey(lang))
            {
                StopCoroutine(_requestedLangsLoaders[lang]);
                _requestedLangsLoaders.Remove(lang);
            }

            if (_requestedLangsLoaderState.ContainsKey(lang))
            {
                _requestedLangsLoaderState.Remove(lang);
            }

            if (_requestedLangsPlacesState.ContainsKey(lang))
            {
                _requestedLangsPlacesState.Remove(lang);
            }
        }

        private IEnumerator LoadAllPromosConsequentially(MageAppUILang lang, int numberOfPlaces)
        {
            // The app list is read only after the manager reports it is initialized.
            yield return new WaitUntil(() => { return GlobalSingletonBehaviour<CrossManager>.instance.initialized; });

            var appsList = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetPromoAppList(lang);

            if (AppSettings.instance.promo.promoUsageLog.processing.enabled)
            {
                var message = new StringBuilder();
                message.Append("building loading sequence for ").Append(lang)
                   .Append(" language. Here is the list of available apps: ");
                foreach (var item in appsList)
                {
                    message.AppendLine().Append("     * ").Append(item.appTag);
                }
                CrossLogger.LogMsg(CrossLogger.MessageType.Info,
                    AppSettings.instance.promo.promoUsageLog.processing.messageColor,
                    "CrossLoader", message);
            }

            var appsCounter = 0;
            // The loop also ends when the list runs out. With 3 apps and 5 places, at most 3 icons
            // are requested and the count stays at 3 or below.
            while (appsCounter < appsList.Count)
            {
                // Waits for the callback of the previous request to clear the flag. Removing the
                // key through ClearLangData also ends the wait.
                yield return new WaitWhile(() => _requestedLangsLoaderState.ContainsKey(lang) &&
                                                 _requestedLangsLoaderState[lang]);
                // With numberOfPlaces 2, after two counted slots the count is 2, so the coroutine
                // exits and the remaining apps are never requested.
                if (!_requestedLangsPlacesState.ContainsKey(lang) || _requestedLangsPlacesState[lang] >= numberOfPlaces) yield break;

                if (!_requestedLangsLoaderState.ContainsKey(lang)) yield break;

                // The flag is set before the request so the next loop pass blocks until a callback
                // clears it.
                _requestedLangsLoaderState[lang] = true;
                GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(
                    appsList[appsCounter].GetIconAssetBundleName(lang),
                    OnIconSuccessfulDownload, OnIconFailedDownload);

                // Each app is tried once, whatever the outcome of its request.
                ++appsCounter;
            }
        }

        private void OnIconSuccessfulDownload(PromoPrefabLoadEventArgs args)
        {
            // App tag and language are parsed back from the bundle name, because the callback
            // receives no other context.
            var appTag = StringUtils.GetAppTag(args.bundleName);
            var lang = StringUtils.GetLangFromBundleName(args.bundleName);

            var objName = StringUtils.GetIconObjName(appTag, lang);
            args.prefab.name = objName;

            // A wrapper object with the same name is parented under this loader. The component is
            // added to the wrapper, and the prefab becomes its child.
            var parent = new GameObject(objName);
            CrossUtils.SetParent(parent.transform, transform);

            CrossUtils.SetParent(args.prefab.transform, parent.transform);
            var iconCtrlComp = CrossUtils.SafeAddComponent<PromoIconOriginal>(parent);
            iconCtrlComp.Init(appTag, lang, StringUtils.GetBundleRevisionFromBundleName(args.bundleName));
            // Subscribers get the icon before the slot count and busy flag are updated.
            DownloadedIconEvent(iconCtrlComp);

            // The language's entries are gone if ClearLangData removed it while the download ran.
            if (_requestedLangsPlacesState.ContainsKey(lang))
            {
                _requestedLangsPlacesState[lang] += 1;
                // Clearing the flag releases the coroutine's WaitWhile, so it can request the next
                // app.
                _requestedLangsLoaderState[lang] = false;
            }

            // This call sits outside the check above, so the banner is requested even when the
            // language has been cleared.
            LoadBanner(lang, appTag);
        }

        private void OnIconFailedDownload(PromoPrefabLoadEventArgs args)
        {
            var lang = StringUtils.GetLangFromBundleName(args.bundleName);
            // Nothing is left to update once ClearLangData has removed the language.
            if (!_requestedLangsLoaderState.ContainsKey(lang)) return;
            // completed == true means that the bundle loaded successfully
            if (!args.completed)
            {
                // A callback with completed false fills a slot just like a success. When completed
                // is true, only the flag is cleared, so the next app is tried without using a
                // slot.
                _requestedLangsPlacesState[lang] += 1;
            }

            _requestedLangsLoaderState[lang] = false;
        }

        private void LoadBanner(MageAppUILang lang, string appTag)
        {
            // Only a success callback is passed, so the banner's outcome never touches the slot
            // count or the busy flag.
            GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(
                GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetBannerBundleName(appTag, lang),
                OnBannerSuccessfulDownload);
        }

        /// <summary>
        /// Builds the same wrapper-and-child layout as for icons, but sets the fields directly
        /// instead of calling Init.
        /// </summary>
        private void OnBannerSuccessfulDownload(PromoPrefabLoadEventArgs args)
        {
            var appTag = StringUtils.GetAppTag(args.bundleName);
            var lang = StringUtils.GetLangFromBundleName(args.bundleName);

            var bannerObjName = StringUtils.GetBannerObjName(appTag, lang);
            args.prefab.name = bannerObjName;
            var parent = new GameObject(bannerObjName);
            CrossUtils.SetParent(parent.transform, transform);
            CrossUtils.SetParent(args.prefab.transform, parent.transform);
            var bannerCtrlComp = CrossUtils.SafeAddComponent<PromoBannerOriginal>(parent);
            bannerCtrlComp.appTag = appTag;
            bannerCtrlComp.bundleRevision = StringUtils.GetBundleRevisionFromBundleName(args.bundleName);
        }
    }
}

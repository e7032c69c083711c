/*
 * Describes one cross-promoted app read from the serialized config: its tag, its supported UI
 * languages and the codes of its icon and banner asset bundles. Callers check itemIsValid, which
 * runs VerifyInputData once and caches the result. They then filter by IsLanguageAvailable and
 * build bundle names with the Get...AssetBundleName methods, which share the store-prefixed naming
 * in GetAssetBundleName.
 */
using System;
using System.Linq;
using UnityEngine;
using RENNOVIA.Services.DynamicLinks;

namespace RENNOVIA.Services.CrossPromotion
{
    [Serializable]
    public class AppBundleInfo
    {
        #region store serializable data
        //constant
        [SerializeField]
        private string _appTag;
        [SerializeField]
        private MageAppUILang[] _languages;//localization

        //dynamic
        [SerializeField]
        private string _icoBundleCode = string.Empty;
        [SerializeField]
        private string _bannerBundleCode = string.Empty;

        #endregion //store serializable data


        #region store computable data
        #endregion // store computable data

        #region access to data

        public string appTag { get { return _appTag; } }

        /// <summary>
        /// _init marks whether _isValid has been computed; until then the true in _isValid is only
        /// a placeholder.
        /// </summary>
        private bool _init = false;
        private bool _isValid = true;
        public bool itemIsValid
        {
            get
            {
                if (!_init)
                {
                    _init = true;
                    _isValid = VerifyInputData();
                }
                return _isValid;
            }
        }

        public bool isInstalled
        {
            get { return AppsIdentifiersContoller.instance.IsInstalled(appTag, true); }
        }
        #endregion //access to data

        #region api

        public bool IsLanguageAvailable(MageAppUILang lang)
        {
            // Throws ArgumentNullException if _languages is null, as Linq's Any does on a null
            // source. CrossPromoState's lookup avoids this by checking itemIsValid first, which
            // rejects such entries.
            return _languages.Any(supportedLang => supportedLang == lang);
        }

        public string GetIconAssetBundleName(MageAppUILang lang)
        {
            return GetAssetBundleName("ico", _icoBundleCode, lang);
        }

        public string GetBannerAssetBundleName(MageAppUILang lang)
        {
            return GetAssetBundleName("banner", _bannerBundleCode, lang);
        }
        #endregion //api

        #region internal
        /// <summary>
        /// Checks run in order and stop at the first failure, which logs the tag and returns false.
        /// In order: the required fields are present, the entry is not the running app, the current
        /// platform has an identifier entry, and both bundle revisions are supported.
        /// </summary>
        bool VerifyInputData()
        {
            if (string.IsNullOrEmpty(_appTag) ||
                string.IsNullOrEmpty(_icoBundleCode) ||
                string.IsNullOrEmpty(_bannerBundleCode) ||
                _languages == null || _languages.Length == 0)
            {
                CrossPromoStateController.LogError("Check '_bundles' list in config file - this entry is unusable: _appTag = ", _appTag);
                return false;
            }

            if (_appTag == AppSettings.instance.appInfo.appTag)
            {
                CrossPromoStateController.LogError("Remove your app's entry from '_bundles' list in config file: _appTag = ", _appTag);
                return false;
            }

            if (!AppsIdentifiersContoller.instance.HasCurrentPlatformEntry(_appTag))
            {
                CrossPromoStateController.LogError("Remove this app's entry from '_bundles' list in config file - it does not support current platform: _appTag = ", _appTag);
                return false;
            }

            if (!PromoBundleRevisions.IsRevisionSupported(StringUtils.GetBundleRevisionFromBundleCode(_icoBundleCode)))
            {
                CrossPromoStateController.LogError("Icon bundle revision is not supported by this version of app: _appTag = ", _appTag);
                return false;
            }

            if (!PromoBundleRevisions.IsRevisionSupported(StringUtils.GetBundleRevisionFromBundleCode(_bannerBundleCode)))
            {
                CrossPromoStateController.LogError("Banner bundle revision is not supported by this version of app: _appTag = ", _appTag);
                return false;
            }
            return true;
        }

        string GetAssetBundleName(string bundleType, string bundleCode, MageAppUILang lang)
        {
            // Joins store, "prefab", tag, type, code and language with hyphens and lowercases the
            // result; for example, store "Std", tag "Foo", code "B1" and language "En" give
            // "std-prefab-foo-ico-b1-en".
            return string.Format("{0}-{1}-{2}-{3}-{4}-{5}", MgUnityExtension.AutoDetect(MageAppStore.std), "prefab", appTag, bundleType, bundleCode, lang.ToString()).ToLowerInvariant();
        }
        #endregion //internal
    }
}

/*
 * Holds the cross-promotion config deserialized from JSON: per-language priority lists of app tags
 * for promo and in-app placements, plus the AppBundleInfo entries those tags refer to.
 * CreateInstanceFromSavedData tries the persisted file, then a bundled Resources asset, and falls
 * back to an empty instance. SaveToFile writes the config back to the persisted path. The file
 * name embeds the detected store and _revision; the static name and path properties compute it
 * once and cache it in the double-underscore fields. Lookups resolve tags against _bundles and
 * keep only valid entries that support the requested language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class CrossPromoState : MgBaseJSONData<CrossPromoState>
    {
        #region int data
        /// <summary>
        /// One priority list: the ordered app tags to show for a UI language, with
        /// MageAppUILang.none serving as the fallback list.
        /// </summary>
        [Serializable]
        public class PriorityListEntry
        {
            [SerializeField]
            private MageAppUILang _lang;
            [SerializeField]
            private string[] _tags;
            public MageAppUILang lang { get { return _lang; } }
            public string[] tags { get { return _tags; } }
        }
        #endregion //int data

        #region access to data
        /// <summary>
        /// Part of the file name, so changing it makes loading look for a different file.
        /// </summary>
        private const int _revision = 1;
        private static string _assetName { get { if (__assetName == null) __assetName = MgUnityExtension.ConvertToString(MgUnityExtension.AutoDetect(MageAppStore.std)) + "-crosspromostate-" + _revision.ToString(); return __assetName; } }
        private static string _assetNameWithExtension { get { if (__assetNameWithExtension == null) __assetNameWithExtension = _assetName + ".json"; return __assetNameWithExtension; } }
        private const string _nestedFolder = "svc-cross-promotion";
        public static string localUri { get { if (__localUri == null) __localUri = Application.persistentDataPath + "/" + _nestedFolder + "/" + _assetNameWithExtension; return __localUri; } }
        #endregion //access to data

        #region store serializable data

        [SerializeField]
        private string _schemaVersion = "20170725";
        [SerializeField]
        private int _codeVersion;
        [SerializeField]
        private PriorityListEntry[] _priorities;
        [SerializeField]
        private PriorityListEntry[] _inappPriorities;
        [SerializeField]
        private AppBundleInfo[] _bundles;

        #endregion  // store serializable data

        #region static api

        /// <summary>
        /// Builds a path under the config container's release folder, optionally inside an app-tag
        /// subfolder; the file name matches the local one.
        /// </summary>
        public static string BuildRemoteUri(string appTag = "")
        {
            string releaseFolder = RENNOVIA.FileStorage.Client.AppConfigContainer + "/release/";
            if (!string.IsNullOrEmpty(appTag))
            {
                return releaseFolder + appTag + "/" + _assetNameWithExtension;
            }
            return releaseFolder + _assetNameWithExtension;
        }

        private static string __localUri;
        private static string __assetName;
        private static string __assetNameWithExtension;

        public static CrossPromoState CreateInstanceFromSavedData()
        {
            CrossPromoState promoState = null;

            string uri = localUri;

            if (!string.IsNullOrEmpty(uri) && File.Exists(uri))
            {
                promoState = CreateFromFile(uri);
            }

            // Reached when no file exists or the file parsed to null; Resources paths omit the
            // extension, so _assetName is used without ".json".
            if (promoState == null)
            {
                uri = _nestedFolder + "/" + _assetName;
                var jsonConfig = Resources.Load<TextAsset>(uri);
                if (jsonConfig != null && !string.IsNullOrEmpty(jsonConfig.text))
                {
                    promoState = CreateFromString(jsonConfig.text);
                }
            }


            if (promoState == null)
            {
                CrossLogger.LogErrorMsg("CrossPromoState", "can not find source file; init empty instance, v 0");
                return new CrossPromoState();
            }

            // uri holds whichever source was tried last, which is the source that produced
            // promoState.
            CrossPromoStateController.Log("init v " , promoState.codeVersion , " from " ,  uri);
            return promoState;
        }
        #endregion //static api
       
        public int codeVersion { get { return _codeVersion; } }
        #region api
        public List<AppBundleInfo> GetPromoTagsListForLanguage(MageAppUILang lang)
        {
           return GetTagsListForLanguage(lang, _priorities);
        }

        public List<AppBundleInfo> GetInappTagsListForLanguage(MageAppUILang lang)
        {
            return GetTagsListForLanguage(lang, _inappPriorities);
        }

        public string GetBannerBundleName(string appTag, MageAppUILang lang)
        {
            // _bundles must not be null, since FirstOrDefault throws ArgumentNullException on a
            // null source; an unknown tag yields an empty string.
            var app = _bundles.FirstOrDefault(a => a.appTag == appTag);
            if (app != null)
            {
                return app.GetBannerAssetBundleName(lang);
            }
            return string.Empty;
        }

        public bool SaveToFile()
        {
            // The folder is created first so that writing the file does not fail when the folder
            // does not exist yet.
            string localFolder = Application.persistentDataPath + "/" + _nestedFolder ;
            if (!Directory.Exists(localFolder))
            {
                Directory.CreateDirectory(localFolder);
            }
            return base.SaveToFile(localUri);
        }
        #endregion //api

        #region internal api
        /// <summary>
        /// Picks the entry for lang, else the none entry, and removes duplicate tags while keeping
        /// first occurrences in order. For each tag it keeps the first matching bundle, but only if
        /// that bundle is valid and supports lang itself. For example, lang fr with only a none
        /// list [a, b, a, c], where b has no bundle and c lacks fr, gives [a].
        /// </summary>
        List<AppBundleInfo> GetTagsListForLanguage(MageAppUILang lang, PriorityListEntry[] inputArray)
        {
            var result = new List<AppBundleInfo>();
            if (inputArray == null || inputArray.Length == 0)
                return result;

            PriorityListEntry prioritizedItem = inputArray.FirstOrDefault(item => item.lang == lang);
            if (prioritizedItem == null)
            {
                //try to find backup table
                prioritizedItem = inputArray.FirstOrDefault(item => item.lang == MageAppUILang.none);
            }


            if (prioritizedItem == null || prioritizedItem.tags == null || prioritizedItem.tags.Length == 0)
                return result;

            var prioritizedTags = prioritizedItem.tags.Distinct().ToList();

            foreach (var elem in prioritizedTags)
            {
                var app = _bundles.FirstOrDefault(a => a.appTag == elem);
                if (app != null && app.itemIsValid && app.IsLanguageAvailable(lang))
                {
                    result.Add(app);
                }
            }

            return result;
        }


        #endregion //internal api
    }
}

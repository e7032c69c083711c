/*
 * Parses cross-promotion asset bundle file names and builds scene object names from the parsed
 * parts. The code reads names laid out like "prefab-myapp-ico-3-12-en.unity3d": the app tag
 * follows "prefab-", "ico" or "banner" marks the type, the text up to the last dash is a version
 * code, and the text after the last dash is the language. All searches go through
 * LastLetterInWordIndex, so parsing and naming share this dash layout.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public static class StringUtils
    {
        /// <summary>
        /// Prefix that marks where the app tag starts; names without it are parsed from index 0.
        /// </summary>
        private static string _prefabBundlePrefix { get { return "prefab-"; } }

        public static string GetAppTag(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName)) { return string.Empty; }

            // For "prefab-myapp-ico-3-12-en.unity3d", start is 7 and "ico" sits at 13, so the end
            // is 12 (dropping the dash before the type) and the tag is "myapp".
            int startIndex = LastLetterInWordIndex(fullBundleName, _prefabBundlePrefix);
            startIndex = startIndex != -1 ? startIndex : 0;
            int endIndex = fullBundleName.IndexOf("ico", StringComparison.Ordinal) - 1;
            // A missing marker gives -2 here, so the next fallback is taken; with neither marker
            // the tag runs to the end of the name.
            endIndex = endIndex > -1 ? endIndex : fullBundleName.IndexOf("banner", StringComparison.Ordinal) - 1;
            endIndex = endIndex > -1 ? endIndex : fullBundleName.Length;
            return fullBundleName.Substring(startIndex, endIndex - startIndex);
        }

        public static string GetBundleLoaderGObjName(string fullBundleName)
        {
            return GetBundleLoaderGObjName(GetAppTagAndBundleType(fullBundleName), GetLangFromBundleName(fullBundleName));
        }

        public static string GetInappBundleLoaderGObjName(string fullBundleName)
        {
            return GetBundleLoaderGObjName(fullBundleName) + "_inapp" ;
        }

        public static string GetIconObjName(string appTag, MageAppUILang lang)
        {
            return GetPrefabObjName(appTag, lang, "ico");
        }

        public static string GetBannerObjName(string appTag, MageAppUILang lang)
        {
            return GetPrefabObjName(appTag, lang, "banner");
        }

        public static string GetInappBannerObjName(string appTag, MageAppUILang lang)
        {
            return GetBannerObjName(appTag, lang) + "_inapp";
        }

        public static MageAppUILang GetLangFromBundleName(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName)) { return MageAppUILang.none; }

            // The language is the text between the last dash and ".unity3d" (or the end), e.g.
            // "en"; a name with no dash has no language.
            int startIndex = bundleName.IndexOf(".unity3d", StringComparison.Ordinal);
            if (startIndex == -1) { startIndex = bundleName.Length; }
            int endIndex = bundleName.LastIndexOf("-", StringComparison.Ordinal);
            if (endIndex == -1) { return MageAppUILang.none; }
            string langString = bundleName.Substring(endIndex + 1, startIndex - endIndex - 1);
            try
            {
                // Case is ignored; unknown or empty text yields none.
                return (MageAppUILang) Enum.Parse(typeof(MageAppUILang), langString, true);
            }
            catch (Exception)
            {
                return MageAppUILang.none;
            }
        }

        public static string GetAnalyticsBundleName(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName)) { return string.Empty; }

            int startIndex = LastLetterInWordIndex(fullBundleName, _prefabBundlePrefix);
            startIndex = startIndex != -1 ? startIndex : 0;
            // Keeps everything after "prefab-", including the extension, so the analytics name is
            // the bundle name without its prefix.
            return fullBundleName.Substring(startIndex, fullBundleName.Length - startIndex);
        }

        public static int LastLetterInWordIndex(string sentence, string word)
        {
            // Returns the index just past the first occurrence of word, e.g. 7 for "prefab-" at
            // the start, or -1 when either string is empty or word is absent.
            if (string.IsNullOrEmpty(sentence) || string.IsNullOrEmpty(word)) { return -1; }

            int firstLetterIndex = sentence.IndexOf(word, StringComparison.Ordinal);
            return firstLetterIndex != -1 ? firstLetterIndex + word.Length : -1;
        }

        public static int GetBundleRevisionFromBundleName(string fullBundleName)
        {
            return GetBundleRevisionFromBundleCode(GetBundleVersion(fullBundleName));
        }

        public static int GetBundleRevisionFromBundleCode(string bundleCode)
        {
            // For "3-12" this yields ["3","12"] and returns 12; empty pieces from doubled dashes
            // are dropped, and a second piece that is not a number makes TryParse leave 0.
            string[] versionCodes = bundleCode.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (versionCodes.Length < 2) { return -1; }
            int revision = -1;
            int.TryParse(versionCodes[1], out revision);
            return revision;
        }

        private static string GetBundleVersion(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName)) { return string.Empty; }

            int startIndexAfterType = LastLetterInWordIndex(fullBundleName, "ico");
            if (startIndexAfterType == -1) { startIndexAfterType = LastLetterInWordIndex(fullBundleName, "banner"); }
            if (startIndexAfterType == -1)  { return string.Empty; }

            // The +1 skips the dash after the type; in the example the type ends at 16, the last
            // dash is at 21, and the result is "3-12".
            int indexAfterVersionStart = startIndexAfterType + 1;
            int versionEnd = fullBundleName.LastIndexOf("-", StringComparison.Ordinal);
            if (versionEnd == -1) { return string.Empty; }
            int length = versionEnd - indexAfterVersionStart;
            return fullBundleName.Substring(indexAfterVersionStart, length);
        }

        private static string GetAppTagAndBundleType(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName)) { return string.Empty; }

            int startIndex = LastLetterInWordIndex(fullBundleName, _prefabBundlePrefix);
            startIndex = startIndex != -1 ? startIndex : 0;
            // Unlike GetAppTag, the end is past the type marker, so the result is "myapp-ico" and
            // loader names keep the type, e.g. "cp_loader_myapp-ico-en".
            int endIndex = LastLetterInWordIndex(fullBundleName, "ico");
            if (endIndex == -1) { endIndex = LastLetterInWordIndex(fullBundleName, "banner"); }
            endIndex = endIndex != -1 ? endIndex : fullBundleName.Length;
            return fullBundleName.Substring(startIndex, endIndex - startIndex);
        }

        private static string GetBundleLoaderGObjName(string bundleAppAndType, MageAppUILang lang)
        {
            return "cp_loader_" + bundleAppAndType + "-" + lang.ConvertToString().ToLowerInvariant();
        }

        private static string GetPrefabObjName(string appTag, MageAppUILang lang, string bundleType)
        {
            return string.Format("{0}-{1}-{2}",
                                 appTag,
                                 bundleType,
                                 lang.ConvertToString().ToLowerInvariant());
        }
    }
}

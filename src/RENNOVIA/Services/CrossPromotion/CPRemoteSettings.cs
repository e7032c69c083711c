/*
 * Supplies the names of remote settings and helpers that read and parse them. Each key property
 * builds its name once through CPAnalytics and caches it. ParseRemoteSettingsString turns a
 * comma-separated list of "name=value" pairs from Unity RemoteSettings into a dictionary.
 * TryParseEnum and TryParseBool convert single text values; when the text does not fit, they
 * return false and leave the ref argument untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public static class CPRemoteSettings
    {
        /// <summary>
        /// This field starts as null while the other key fields start empty; IsNullOrEmpty treats
        /// both alike, so every key is built on its first read. An empty result is not cached and
        /// is built again on the next read.
        /// </summary>
        private static string _configVersionKey;
        public static string configVersionKey
        {
            get
            {
                if (string.IsNullOrEmpty(_configVersionKey))
                {
                    _configVersionKey = CPAnalytics.CreateStoreSpecificKey("configVersion");
                }
                return _configVersionKey;
            }
        }


        private static string _useSharedConfigKey = string.Empty;
        public static string useSharedConfigKey
        {
            get
            {
                if (string.IsNullOrEmpty(_useSharedConfigKey))
                {
                    _useSharedConfigKey = CPAnalytics.CreateStoreSpecificKey("useSharedConfig");
                }
                return _useSharedConfigKey;
            }
        }

        private static string _bundleRequestDelayKey = string.Empty;
        public static string bundleRequestDelayKey
        {
            get
            {
                if (string.IsNullOrEmpty(_bundleRequestDelayKey))
                {
                    _bundleRequestDelayKey = CPAnalytics.CreateStoreSpecificKey("bundleRequestDelay");
                }
                return _bundleRequestDelayKey;
            }
        }

        private static string _extendedBundleAnalyticsKey = string.Empty;
        public static string extendedBundleAnalyticsKey
        {
            get
            {
                if (string.IsNullOrEmpty(_extendedBundleAnalyticsKey))
                {
                    _extendedBundleAnalyticsKey = CPAnalytics.CreateStoreSpecificKey("fullBundleAnalytics");
                }
                return _extendedBundleAnalyticsKey;
            }
        }

        /// <summary>
        /// Built with the test-store variant of the key helper, as is deleteCachedBundlesKey; every
        /// other key here uses the plain store-specific helper.
        /// </summary>
        private static string _showBundleStorageKey = string.Empty;
        public static string showBundleStorageKey
        {
            get
            {
                if (string.IsNullOrEmpty(_showBundleStorageKey))
                {
                    _showBundleStorageKey = CPAnalytics.CreateTestStoreSpecificKey("showBundleStorage");
                }
                return _showBundleStorageKey;
            }
        }

        private static string _deleteCachedBundlesKey = string.Empty;
        public static string deleteCachedBundlesKey
        {
            get
            {
                if (string.IsNullOrEmpty(_deleteCachedBundlesKey))
                {
                    _deleteCachedBundlesKey = CPAnalytics.CreateTestStoreSpecificKey("deleteCachedBundles");
                }
                return _deleteCachedBundlesKey;
            }
        }

        private static string _langLoadingDelaysKey = string.Empty;
        public static string langLoadingDelaysKey
        {
            get
            {
                if (string.IsNullOrEmpty(_langLoadingDelaysKey))
                {
                    _langLoadingDelaysKey = CPAnalytics.CreateStoreSpecificKey("langLoadingDelays");
                }
                return _langLoadingDelaysKey;
            }
        }

        private static string _iconAnalyticsKey = string.Empty;
        public static string iconAnalyticsKey
        {
            get
            {
                if (string.IsNullOrEmpty(_iconAnalyticsKey))
                {
                    _iconAnalyticsKey = CPAnalytics.CreateStoreSpecificKey("iconAnalytics");
                }
                return _iconAnalyticsKey;
            }
        }

        private static string _bannerComeBackTimeKey = string.Empty;
        public static string bannerComeBackTimeKey
        {
            get
            {
                if (string.IsNullOrEmpty(_bannerComeBackTimeKey))
                {
                    _bannerComeBackTimeKey = CPAnalytics.CreateStoreSpecificKey("bannerComeBackTime");
                }
                return _bannerComeBackTimeKey;
            }
        }

        private static string _iconAnimationKey = string.Empty;
        public static string iconAnimationKey
        {
            get
            {
                if (string.IsNullOrEmpty(_iconAnimationKey))
                {
                    _iconAnimationKey = CPAnalytics.CreateStoreSpecificKey("iconAnimation");
                }
                return _iconAnimationKey;
            }
        }

        private static string _bannerAnimationKey = string.Empty;
        public static string bannerAnimationKey
        {
            get
            {
                if (string.IsNullOrEmpty(_bannerAnimationKey))
                {
                    _bannerAnimationKey = CPAnalytics.CreateStoreSpecificKey("bannerAnimation");
                }
                return _bannerAnimationKey;
            }
        }



        /// <summary>
        /// Returns an empty dictionary when the key is absent or its value is empty. For example,
        /// "a=1, b = 2,c,d=3=4,e==5" yields a→1, b→2 and e→5. "c" and "d=3=4" are skipped because
        /// they do not split into exactly two parts, and the doubled '=' in "e==5" collapses
        /// because empty pieces are dropped.
        /// </summary>
        public static Dictionary<string, string> ParseRemoteSettingsString(string remoteSettingsKey)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (!RemoteSettings.HasKey(remoteSettingsKey))
            {
                return result;
            }

            string remoteSettingsString = RemoteSettings.GetString(remoteSettingsKey, string.Empty);
            if (string.IsNullOrEmpty(remoteSettingsString))
            {
                return result;
            }

            // Empty pieces are dropped, so stray or trailing commas, as in "a=1,,b=2,", add no
            // entries.
            string[] settingPairs = remoteSettingsString.SplitWithoutEmptyEntries(',');
            foreach (string pair in settingPairs)
            {
                string[] parts = pair.SplitWithoutEmptyEntries('=');
                if (parts.Length != 2)
                {
                    continue;
                }

                // All spaces are removed, including inner ones, so "my key=x y" becomes "mykey"
                // and "xy". A key repeated in the string keeps its last value.
                result[parts[0].Replace(" ", string.Empty)] = parts[1].Replace(" ", string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Uses Enum.Parse, which matches member names case-sensitively and also accepts numeric
        /// text, even a number with no named member. A type that is not an enum, or text that
        /// matches nothing, raises an exception that is caught and turned into false, leaving
        /// parsedValue as it was.
        /// </summary>
        public static bool TryParseEnum<T>(string inputValue, ref T parsedValue)
        {
            if (string.IsNullOrEmpty(inputValue))
            {
                return false;
            }

            try
            {
                parsedValue = (T)Enum.Parse(typeof(T), inputValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool TryParseBool(string inputValue, ref bool parsedValue)
        {
            if (string.IsNullOrEmpty(inputValue))
            {
                return false;
            }

            // Accepts "true" or "false" in any letter case, such as "TRUE" or "False".
            if (inputValue.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                parsedValue = true;
                return true;
            }

            if (inputValue.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                parsedValue = false;
                return true;
            }

            // Numeric text counts only as 1 or 0; "2" or "-1" parse as ints but fall through to
            // false with parsedValue unchanged.
            int buffer = -1;
            if (int.TryParse(inputValue, out buffer))
            {
                if (buffer == 1)
                {
                    parsedValue = true;
                    return true;
                }
                else if (buffer == 0)
                {
                    parsedValue = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Private, so it can be called only inside this class. RemoveEmptyEntries drops
        /// zero-length pieces but not pieces made of spaces, which ParseRemoteSettingsString strips
        /// afterwards.
        /// </summary>
        private static string[] SplitWithoutEmptyEntries(this string inputString, char separator)
        {
            return inputString.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}

/*
 * Wraps the MgLocalPrefs singleton with typed reads and writes, each of which can log its key and
 * value with Time.time. Reads start from the caller's default and return it when nothing usable is
 * stored. Bools are kept as the ints 1 and 0, and timestamps as UTC text. Writes go straight to
 * the singleton, and TriggerSaveToFile calls its Save(true).
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public static class CPMgLocalPrefs
    {
        private static MgLocalPrefs __localPrefs;
        /// <summary>
        /// Fetched from MgLocalPrefs.instance on first use and cached; if the instance is null, it
        /// is fetched again on the next access.
        /// </summary>
        private static MgLocalPrefs _localPrefs
        {
            get
            {
                if (__localPrefs == null)
                {
                    __localPrefs = MgLocalPrefs.instance;
                }

                return __localPrefs;
            }
        }


        public static string CreateKey(string key)
        {
            // Adds a fixed prefix to a name, so "shown" becomes "rennovia.cp.shown".
            return "rennovia.cp." + key;
        }

        public static bool HasKey(string key, bool logResult = false)
        {
            bool result = _localPrefs.HasKey(key);
            if (logResult)
            {
                Debug.Log("CrossPromotion: HasKey (key = '" + key + "') in local prefs: " + result + " at " + Time.time);
            }
            return result;
        }

        public static void DeleteKey(string key, bool logResult = false)
        {
            _localPrefs.DeleteKey(key);
            if (logResult)
            {
                Debug.Log("CrossPromotion: DeleteKey (key = '" + key + "') in local prefs at " + Time.time);
            }
        }

        public static void TriggerSaveToFile()
        {
            _localPrefs.Save(true);
        }

        public static int GetInt(string key, int defaultValue, bool logResult = false)
        {
            // The default is the starting value of the ref argument, so it comes back unchanged
            // unless GetInt writes a stored value into it.
            int value = defaultValue;
            _localPrefs.GetInt(key, ref value);
            if (logResult)
            {
                LogGetMessage(key, value);
            }
            return value;
        }

        public static void SetInt(string key, int value, bool logResult = false)
        {
            if (logResult)
            {
                LogSetMessage(key, value);
            }
            _localPrefs.SetInt(key, value);
        }

        public static bool GetBool(string key, bool defaultValue, bool logResult = false)
        {
            // The default is turned into 1 or 0 so it can seed the int read, and it comes back as
            // given unless GetInt replaces it.
            int intValue = ConvertBoolToInt(defaultValue);
            _localPrefs.GetInt(key, ref intValue);
            // Only a stored 1 reads as true; 0, 2 or -1 all read as false.
            bool value = ConvertIntToBool(intValue);
            if (logResult)
            {
                LogGetMessage(key, value);
            }
            return value;
        }

        public static void SetBool(string key, bool value, bool logResult = false)
        {
            if (logResult)
            {
                LogSetMessage(key, value);
            }
            _localPrefs.SetInt(key, ConvertBoolToInt(value));
        }

        public static string GetString(string key, string defaultValue, bool logResult = false)
        {
            string value = defaultValue;
            // A null from the indexer keeps the default, while a stored empty string is returned
            // as it is.
            if (_localPrefs[key] != null)
            {
                value = _localPrefs[key];
            }
            if (logResult)
            {
                LogGetMessage(key, value);
            }
            return value;
        }

        public static void SetString(string key, string value, bool logResult = false)
        {
            if (logResult)
            {
                LogSetMessage(key, value);
            }
            _localPrefs[key] = value;
        }

        public static DateTimeOffset GetTimeOffset(string key, DateTimeOffset defaultValue, bool logResult = false)
        {
            // Reads with an empty default so that a missing key and a stored empty string both
            // fall back to defaultValue; any other text goes through ToUtcDateTime.
            string value = GetString(key, string.Empty, logResult);
            return (!string.IsNullOrEmpty(value)) ? value.ToUtcDateTime() : defaultValue;
        }

        public static void SetCurrentTimeOffset(string key, bool logResult = false)
        {
            // Stores the current UTC time as text down to milliseconds, using SetString, so
            // GetTimeOffset can read it back through GetString.
            const string FORMAT = "yyyy.MM.dd HH:mm:ss.fff";
            SetString(key, DateTimeOffset.UtcNow.ToString(FORMAT), logResult);
        }


        private static bool ConvertIntToBool(int intValue)
        {
            return (intValue == 1);
        }

        private static int ConvertBoolToInt(bool boolValue)
        {
            return (boolValue) ? 1 : 0;
        }

        private static void LogGetMessage<T>(string key, T value)
        {
            // Labels the value with the generic type's name, such as Int32, Boolean or String,
            // which the compiler infers from the argument passed.
            Debug.Log("MgLocalPrefs: Get " + typeof(T).Name + " key = '" + key + "', value = '" + value + "' at " + Time.time);
        }

        private static void LogSetMessage<T>(string key, T value)
        {
            Debug.Log("MgLocalPrefs: Save " + typeof(T).Name + " to key = '" + key + "', value = '" + value + "' at "+ Time.time);
        }

    }
}

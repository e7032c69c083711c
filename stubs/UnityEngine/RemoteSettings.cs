// Stand-in for Unity Remote Settings: the key/values come from a local JSON file
// ({"key": value, ...}; numbers, bools and strings) in place of the server. The file is
// GAME_REMOTE_SETTINGS if set, else remote-settings.json under persistentDataPath, or what the host
// sets in filePath. Values are there at once (as Unity's cached copy is); Updated is raised at the
// start of the next frame after the file is first read in a run (first use or subscription, and
// again after EngineLoop.Reset) or read again (ForceUpdate, a new filePath or persistentDataPath),
// as Unity raises it after its fetch. A missing or broken file gives no keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static UpdatedEventHandler _updated;

        /// <summary>Subscribing also starts the first read of the run, so the startup Updated comes.</summary>
        public static event UpdatedEventHandler Updated
        {
            add { _updated += value; Touch(); }
            remove { _updated -= value; }
        }

        static RemoteSettings()
        {
            // A fresh start of the engine is a new app start: the file is read again and Updated follows.
            EngineLoop.Resetting += () => _values = null;
        }

        static Dictionary<string, JToken> _values;
        static string _loadedFrom;
        static string _filePath;

        /// <summary>The JSON file read in place of the server.</summary>
        public static string filePath
        {
            get
            {
                if (!string.IsNullOrEmpty(_filePath)) return _filePath;
                string fromEnvironment = Environment.GetEnvironmentVariable("GAME_REMOTE_SETTINGS");
                return !string.IsNullOrEmpty(fromEnvironment) ? fromEnvironment : Path.Combine(Application.persistentDataPath, "remote-settings.json");
            }
            set { _filePath = value; }
        }

        /// <summary>Reads the file again; Updated follows at the start of the next frame.</summary>
        public static void ForceUpdate()
        {
            _loadedFrom = null;
            Read();
        }

        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JToken token = Get(key);
            if (token == null) return defaultValue;
            switch (token.Type)
            {
                case JTokenType.Integer: return (int)(long)token;
                case JTokenType.Float: return (int)(double)token;
                case JTokenType.Boolean: return (bool)token ? 1 : 0;
                case JTokenType.String:
                    int parsed;
                    return int.TryParse((string)token, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : defaultValue;
            }
            return defaultValue;
        }

        public static bool GetBool(string key) { return GetBool(key, false); }
        public static bool GetBool(string key, bool defaultValue)
        {
            JToken token = Get(key);
            if (token == null) return defaultValue;
            switch (token.Type)
            {
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Integer: return (long)token != 0;
                case JTokenType.String:
                    bool parsed;
                    return bool.TryParse((string)token, out parsed) ? parsed : defaultValue;
            }
            return defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            JToken token = Get(key);
            if (token == null) return defaultValue;
            if (token.Type == JTokenType.String) return (string)token;
            if (token is JValue value && value.Value != null) return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            return defaultValue;
        }

        static JToken Get(string key)
        {
            JToken token;
            return key != null && Values.TryGetValue(key, out token) && token.Type != JTokenType.Null ? token : null;
        }

        static void Touch()
        {
            if (_values == null || _loadedFrom != filePath) Read();
        }

        static Dictionary<string, JToken> Values
        {
            get
            {
                Touch();
                return _values;
            }
        }

        static void Read()
        {
            string path = filePath;
            _loadedFrom = path;
            _values = new Dictionary<string, JToken>();
            if (File.Exists(path))
            {
                try
                {
                    if (JToken.Parse(File.ReadAllText(path)) is JObject settings)
                        foreach (JProperty p in settings.Properties()) _values[p.Name] = p.Value;
                    else Debug.LogError("RemoteSettings: " + path + " does not hold a JSON object");
                }
                catch (Exception e) when (e is JsonException || e is IOException)
                {
                    Debug.LogError("RemoteSettings: " + path + ": " + e.Message);
                }
            }
            EngineLoop.BeforeFrame -= RaiseUpdated;
            EngineLoop.BeforeFrame += RaiseUpdated;
        }

        static void RaiseUpdated()
        {
            EngineLoop.BeforeFrame -= RaiseUpdated;
            UpdatedEventHandler handlers = _updated;
            if (handlers == null) return;
            foreach (UpdatedEventHandler handler in handlers.GetInvocationList())
            {
                try { handler(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

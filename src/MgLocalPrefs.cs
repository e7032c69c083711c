using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The app's own key/value store, kept apart from PlayerPrefs in a file under persistentDataPath.
/// Values are held as text; changes stay in memory until Save writes the file.
/// </summary>
public class MgLocalPrefs
{
    private const string _fileName = "mglocalprefs.json";

    [Serializable]
    private class Entry
    {
        public string key;
        public string value;
    }

    [Serializable]
    private class FileData
    {
        public List<Entry> entries = new List<Entry>();
    }

    private static MgLocalPrefs _instance;

    private readonly string _path;
    private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
    private bool _changed;

    /// <summary>
    /// The store of the current persistentDataPath (read again when that path changes).
    /// </summary>
    public static MgLocalPrefs instance
    {
        get
        {
            string path = Path.Combine(Application.persistentDataPath, _fileName);
            if (_instance == null || _instance._path != path)
            {
                _instance = new MgLocalPrefs(path);
            }
            return _instance;
        }
    }

    private MgLocalPrefs(string path)
    {
        _path = path;
        if (!File.Exists(path)) { return; }
        try
        {
            FileData data = JsonUtility.FromJson<FileData>(File.ReadAllText(path));
            if (data == null || data.entries == null) { return; }
            foreach (Entry entry in data.entries)
            {
                if (!string.IsNullOrEmpty(entry.key)) { _values[entry.key] = entry.value ?? string.Empty; }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("MgLocalPrefs: can not read " + path + ": " + e.Message);
        }
    }

    /// <summary>
    /// The stored text; null when the key is absent. Setting null removes the key.
    /// </summary>
    public string this[string key]
    {
        get
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
        set
        {
            if (value == null) { DeleteKey(key); return; }
            string old;
            if (_values.TryGetValue(key, out old) && old == value) { return; }
            _values[key] = value;
            _changed = true;
        }
    }

    public bool HasKey(string key)
    {
        return _values.ContainsKey(key);
    }

    public void DeleteKey(string key)
    {
        if (_values.Remove(key)) { _changed = true; }
    }

    /// <summary>
    /// Puts the stored number into value and returns true; leaves value as it is and returns false
    /// when the key is absent or holds no number.
    /// </summary>
    public bool GetInt(string key, ref int value)
    {
        string text;
        int parsed;
        if (!_values.TryGetValue(key, out text) || !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed)) { return false; }
        value = parsed;
        return true;
    }

    public void SetInt(string key, int value)
    {
        this[key] = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Stores the value as text; null removes the key.
    /// </summary>
    public void SetValue<T>(T value, string key)
    {
        this[key] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Puts the stored value into value and returns true; leaves value as it is and returns false
    /// when the key is absent or its text is no T.
    /// </summary>
    public bool GetValue<T>(string key, ref T value)
    {
        string text;
        if (!_values.TryGetValue(key, out text)) { return false; }
        try
        {
            value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            return false;
        }
    }

    /// <summary>
    /// Writes the file if anything changed since the last write.
    /// </summary>
    public void Save()
    {
        Save(false);
    }

    /// <summary>
    /// Writes the file if anything changed, or always when force is set.
    /// </summary>
    public void Save(bool force)
    {
        if (!_changed && !force) { return; }
        FileData data = new FileData();
        foreach (KeyValuePair<string, string> pair in _values)
        {
            data.entries.Add(new Entry { key = pair.Key, value = pair.Value });
        }
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonUtility.ToJson(data, true));
            _changed = false;
        }
        catch (Exception e)
        {
            Debug.LogError("MgLocalPrefs: can not write " + _path + ": " + e.Message);
        }
    }
}

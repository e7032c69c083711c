using System;
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;

public static class MgUnityExtension
{
    static readonly Dictionary<Enum, string> _enumNames = new Dictionary<Enum, string>();

    /// <summary>
    /// The enum member's name, cached.
    /// </summary>
    public static string ConvertToString(this Enum value)
    {
        string name;
        if (!_enumNames.TryGetValue(value, out name))
        {
            name = value.ToString();
            _enumNames[value] = name;
        }
        return name;
    }

    public static V SafeGet<K, V>(this Dictionary<K, V> dict, K key, V def)
    {
        V value;
        return dict != null && key != null && dict.TryGetValue(key, out value) ? value : def;
    }

    public static void SafeSet<K, V>(this Dictionary<K, V> dict, K key, V value)
    {
        dict[key] = value;
    }

    /// <summary>
    /// The value for key, or else the value for defKey (default when neither is there).
    /// </summary>
    public static V SafeGetByDefKey<K, V>(this Dictionary<K, V> dict, K key, K defKey)
    {
        V value;
        if (dict != null && (dict.TryGetValue(key, out value) || dict.TryGetValue(defKey, out value)))
        {
            return value;
        }
        return default(V);
    }

    /// <summary>
    /// Gives every member of the enum K the value def and returns the dictionary.
    /// </summary>
    public static Dictionary<K, V> DefValueForEnumKey<K, V>(this Dictionary<K, V> dict, V def)
    {
        foreach (K key in Enum.GetValues(typeof(K)))
        {
            dict[key] = def;
        }
        return dict;
    }

    public static string AddTime(this string text)
    {
        return "[" + DateTime.Now.ToString("HH:mm:ss.fff") + " / " + Time.realtimeSinceStartup.ToString("0.000") + "] " + text;
    }

    /// <summary>
    /// The text as a Unity Analytics parameter value: empty for null, at most 100 characters.
    /// </summary>
    public static string ToUnityAnalytics(this string text)
    {
        if (text == null)
        {
            return string.Empty;
        }
        return text.Length > 100 ? text.Substring(0, 100) : text;
    }

    /// <summary>
    /// The store the app runs for, from the project settings; fallback when they cannot tell.
    /// </summary>
    public static MageAppStore AutoDetect(this MageAppStore fallback)
    {
        try
        {
            return PrjSettings.instance.activePlatformSettings.appStore;
        }
        catch (Exception)
        {
            return fallback;
        }
    }

    /// <summary>
    /// The first descendant (depth first) with the given name, or null.
    /// </summary>
    public static GameObject FindChild(this GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = FindChild(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The path of names from the root, e.g. "UIContainer/Buttons/Info".
    /// </summary>
    public static string GetFullName(this GameObject go)
    {
        return go.transform.HierarchyPath();
    }

    /// <summary>
    /// The two-letter ISO 639-1 code of the language (regional variants give their base language);
    /// none gives an empty string.
    /// </summary>
    public static string ToISO639_1(this MageAppUILang lang)
    {
        return lang == MageAppUILang.none ? string.Empty : lang.ConvertToString().Substring(0, 2);
    }
}

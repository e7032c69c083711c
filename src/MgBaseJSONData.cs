using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of data classes kept as JSON with JsonUtility's rules (public and [SerializeField] fields,
/// [NonSerialized] ones left out): read from a file or a text, and saved to a file.
/// </summary>
[Serializable]
public class MgBaseJSONData<T> where T : MgBaseJSONData<T>
{
    /// <summary>
    /// The data in the file; null, with an error logged, if it can not be read.
    /// </summary>
    public static T CreateFromFile(string path)
    {
        string json;
        try
        {
            json = File.ReadAllText(path);
        }
        catch (Exception e)
        {
            Debug.LogError(typeof(T).Name + ": can not read " + path + ": " + e.Message);
            return null;
        }
        return CreateFromString(json);
    }

    /// <summary>
    /// The data in the JSON text; null, with an error logged, if it is empty or not JSON of T.
    /// </summary>
    public static T CreateFromString(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            Debug.LogError(typeof(T).Name + ": no JSON to read");
            return null;
        }
        try
        {
            return JsonUtility.FromJson<T>(json);
        }
        catch (Exception e)
        {
            Debug.LogError(typeof(T).Name + ": can not parse JSON: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Writes the data to the file (its folder must exist); false, with an error logged, on failure.
    /// </summary>
    public bool SaveToFile(string path)
    {
        return SaveToFile(path, false);
    }

    /// <summary>
    /// As SaveToFile(path), indented for reading when prettyPrint is set.
    /// </summary>
    public bool SaveToFile(string path, bool prettyPrint)
    {
        try
        {
            File.WriteAllText(path, JsonUtility.ToJson(this, prettyPrint));
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(typeof(T).Name + ": can not write " + path + ": " + e.Message);
            return false;
        }
    }
}

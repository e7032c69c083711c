/*
 * Stores JSON text under a name in two places, a .json file in the persistent data folder and a
 * PlayerPrefs string, and reads it back from the file first, or from PlayerPrefs when no file
 * exists.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class SaverLoader
{
static string _jsonStr;

static bool IsFileFound(string fileName) {
var info = Directory.GetFiles (Application.persistentDataPath, fileName+".json");
if (info.Length > 0) {return true;}
return false;
}

public static bool SaveData (string jsonStr, string fileName, bool isReplace) {
// Without isReplace, a string already in PlayerPrefs takes the place of the text passed in.
if (PlayerPrefs.HasKey (fileName) && !isReplace) {
jsonStr = PlayerPrefs.GetString (fileName);
}
// Without isReplace, an existing file is kept and the call reports success without writing
// anything.
if (!isReplace && IsFileFound (fileName)) {return true;}
if (!isReplace && IsFileFound (fileName) && !PlayerPrefs.HasKey(fileName)) {PlayerPrefs.SetString (fileName, LoadData (fileName));}

try {
using (StreamWriter outputFile = new StreamWriter (Path.Combine (
Application.persistentDataPath, fileName+".json"), false, Encoding.Default)) {
outputFile.WriteLine (jsonStr);
}
PlayerPrefs.SetString (fileName, jsonStr);
return true;
} catch (Exception e) {Debug.Log(e.Message); return false;}
}

public static string LoadData (string fileName) {
string jsonStr = string.Empty;
// PlayerPrefs is read only when the file is missing.
if (!IsFileFound (fileName) && PlayerPrefs.HasKey (fileName)) {
jsonStr = PlayerPrefs.GetString (fileName);
return jsonStr;
}
try {
using (StreamReader inputFile = new StreamReader (Path.Combine (
Application.persistentDataPath, fileName+".json"), Encoding.Default)) {
jsonStr = inputFile.ReadToEnd ();
}
return jsonStr;
} catch (Exception e) {Debug.Log(e.Message); return null;}
}
}

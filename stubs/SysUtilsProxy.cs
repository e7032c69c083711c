// Stand-in for the native system-utilities plug-in (device queries): answers as a device that is not a TV,
// of Android API level 26 (so the push service, which needs 16, is on) and with no other app installed;
// each query is logged. Free disk space is the real free space of the disk that holds persistentDataPath;
// the screen size comes from the Screen stand-in.
using System;
using System.IO;
using UnityEngine;

public static class SysUtilsProxy
{
    public static bool isTV { get { return false; } }

    public static int apiLevel { get { return 26; } }

    /// <summary>The screen's dots per inch, as the engine reports them.</summary>
    public static float dpi { get { return Screen.dpi; } }

    /// <summary>Free bytes on the disk that holds the app's data.</summary>
    public static long freeDiskSpace { get { return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace; } }

    /// <summary>The screen's diagonal in inches.</summary>
    public static float screenSize { get { return (float)Math.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi; } }

    public static bool AppIsInstalled(string appUri)
    {
        Debug.Log("SysUtilsProxy.AppIsInstalled " + appUri + ": no");
        return false;
    }

    /// <summary>No other app is installed, so there is none to open; the request is logged.</summary>
    public static void OpenApp(string appUri, bool finishCurrent = true)
    {
        Debug.Log("SysUtilsProxy.OpenApp " + appUri + " (finishCurrent " + finishCurrent + "): not installed, nothing opened");
    }
}

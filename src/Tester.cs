/*
 * Shows the shell in use: starts it, logs the All, Downloaded, NotDownloaded and New lists, and
 * requests every bundle in All. If the lists are not ready at Start, the same work runs on each
 * config update instead.
 */
using RENNOVIA.FileStorage;
using RENNOVIA.Services.Shell;
using UnityEngine;
using UnityEngine.Networking;
using Debug = RENNOVIA.Services.Shell.Debug;

public class Tester : MonoBehaviour
{

    void Start ()
    {
        // Nothing else starts the shell; Init is done once, later calls return at once.
        ShellManager.Init();
        // The lists exist only if a config update has already happened, for example during Init.
        if (ShellManager.All != null && ShellManager.All.Count > 0)
        {
            ListAllBundles();
        }
        else
        {
            Debug.Log("Bundle information was not loaded.");
            // The handler stays subscribed until this is destroyed, so every later config update
            // logs the lists and starts all downloads again.
            RENNOVIA.Services.Shell.ShellManager.OnUpdated += ListAllBundles;
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so the static event does not call into a destroyed component.
        RENNOVIA.Services.Shell.ShellManager.OnUpdated -= ListAllBundles;
    }

    void ListAllBundles()
    {
        string msg = "Data was updated! All AssetBundles:";
        foreach (var ab in ShellManager.All)
        {
            msg += "\n   " + ab.ToDebugStr();
        }
        Debug.Log(msg);




        msg = "Cached AssetBundles:";
        msg += "\nThis bundles are downloaded and saved on device memory.";
        msg += "\nThis bundles can be loaded very fast.";
        foreach (var ab in ShellManager.Downloaded)
        {
            msg += "\n   " + ab.ToDebugStr();
        }
        Debug.Log(msg);




        msg = "Not cached AssetBundles:";
        msg += "\nThis bundles is not downloaded. Loading will start from web.";
        foreach (var ab in ShellManager.NotDownloaded)
        {
            msg += "\n   " + ab.ToDebugStr();
        }
        Debug.Log(msg);




        msg = "New AssetBundles:";
        msg += "\nThis bundles is not downloaded at all or appears after config update.";
        // New is checked for null because it is built from stored data and can stay null.
        if (ShellManager.New != null)
        {
            foreach (var ab in ShellManager.New)
            {
                msg += "\n   " + ab.ToDebugStr();
            }
        }
        Debug.Log(msg);




        msg = "Start loading bundles:";
        msg += "\nFor examle loading all bundles.";
        Debug.Log(msg);
        foreach (var ab in ShellManager.All)
        {
            // Each bundle gets three attempts. A null result means the bundle is not in All or has
            // no matching version entry.
            var downloadingProgress = ShellManager.DownloadBundle(ab, attempts: 3);
            if (downloadingProgress == null)
            {
                msg = "Error in DownloadBundle!";
                msg += "\nPosible reason: try to load not existed bundle.";
                msg += "\nIf bundle exist in config you will get DownloadingProgress.";
                Debug.Log(msg);
            }
            else
            {
                // This handler is added after the ShellManager one, so it runs after the lists
                // have been updated.
                downloadingProgress.OnComplited += OnBundleDownloaded;
            }
        }
    
    }

    void OnBundleDownloaded(DownloadingProgress downloadingProgress)
    {
        string msg = string.Empty;
        // A null result means no bundle was loaded; the response code is logged instead.
        if (downloadingProgress.result != null)
        {
            msg = "Bundle Name: \"" + downloadingProgress.result.name + "\" is dowloaded. It contains next Assets:";
            foreach (var assetName in downloadingProgress.result.GetAllAssetNames())
            {
                msg += "\n   " + assetName;
            }
            Debug.Log(msg, "\n");
        }
        else
        {
            Debug.Log("Bandle \"", downloadingProgress.name, "\" was not loaded. Response code: ", downloadingProgress.responseCode);
        }
    }
}

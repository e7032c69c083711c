using Newtonsoft.Json.Linq;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using UnityEngine;

/// <summary>
/// The cross-promotion part of the main scene: the services as the code makes them, the remote settings
/// controller that starts the promo, an app-link button for one listed app, and the shell sample (made once a run).
/// </summary>
static class Promo
{
    /// <summary>
    /// Where the app-link button (to the app "sunny") is: in the GUI camera's view (at x 100), so at screen
    /// point (627, 691) whatever the main camera frames.
    /// </summary>
    public static readonly Vector3 LinkPosition = new Vector3(101.5f, 4f, 0f);

    /// <summary>The versions of the promo config and the app-id list that the storage stand-in holds.</summary>
    public static void NameVersions(JObject values)
    {
        values[CPRemoteSettings.configVersionKey] = 3;
        values[CPRemoteSettings.useSharedConfigKey] = true;
        values[AnalyticsKey.Create(new RennoviaAnalyticsKey("ai", "configVersion"))] = 5;
    }

    public static void Build()
    {
        GlobalSingletonBehaviour<AppsIdentifiersContoller>.Run(false);
        GlobalSingletonBehaviour<CrossPromoStateController>.Run(false);
        new GameObject("RemoteSettingsController").AddComponent<RemoteSettingsController>();
        var link = new GameObject("AppLink");
        link.transform.position = LinkPosition;
        link.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        link.AddComponent<OpenAppLinkButton>().appKey = "sunny";
        if (Object.FindObjectOfType<Tester>() != null) return;
        var shell = new GameObject("ShellTester");
        Object.DontDestroyOnLoad(shell);
        shell.AddComponent<Tester>();
    }
}

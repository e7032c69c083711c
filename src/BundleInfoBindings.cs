using UnityEngine;

/// <summary>
/// The installed app's bundle information, as the support mail names it.
/// </summary>
public static class BundleInfoBindings
{
    public static string bundleProductName { get { return Application.productName; } }

    public static string bundleIdentifier { get { return Application.identifier; } }
}

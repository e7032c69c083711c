/// <summary>
/// Builds a store-specific key by appending an underscore and the auto-detected store name to the
/// given key.
/// </summary>
public static class RemoteSettingsWrapper
{
	public static string GetPlatformDependantKey(string key)
	{
		MageAppStore store = MageAppStore.std;
		string storeName = MgUnityExtension.AutoDetect(store).ConvertToString();
		return key + "_" + storeName;
	}
}

using UnityEngine;

public static class MgUnityHelper
{
    /// <summary>
    /// The platform the app runs on; unityeditor in the editor and on any other platform.
    /// </summary>
    public static MageAppPlatform platform
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return MageAppPlatform.android;
                case RuntimePlatform.IPhonePlayer: return MageAppPlatform.ios;
                default: return MageAppPlatform.unityeditor;
            }
        }
    }

    /// <summary>
    /// Loads the asset Resources/subPath+name; the extension names the editor asset file and plays no
    /// part at run time.
    /// </summary>
    public static T CreateFromResources<T>(string subPath, string name, string ext = ".asset") where T : Object
    {
        return Resources.Load<T>(subPath + name);
    }
}

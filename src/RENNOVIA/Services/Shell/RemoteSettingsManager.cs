using UnityEngine;

namespace RENNOVIA.Services.Shell
{
    /// <summary>
    /// The app version whose shell config this build uses: the remote setting
    /// rnv_&lt;store&gt;_shell_compatibleVersion ("x.y.z"), else the app's own version. Read again
    /// on each remote settings update.
    /// </summary>
    public static class RemoteSettingsManager
    {
        private static System.Version _compatibleAppVersion;
        private static bool _isInited;

        public static System.Version GetCompatibleAppVersion
        {
            get
            {
                if (_compatibleAppVersion == null)
                {
                    ReadCompatibleAppVersion();
                }
                return _compatibleAppVersion;
            }
        }

        public static void Init()
        {
            if (_isInited) return;
            _isInited = true;
            ReadCompatibleAppVersion();
            RemoteSettings.Updated += ReadCompatibleAppVersion;
        }

        private static void ReadCompatibleAppVersion()
        {
            string key = new RennoviaAnalyticsKey("shell", "compatibleVersion").SetStore().ToString();
            System.Version version;
            if (!System.Version.TryParse(RemoteSettings.GetString(key, Application.version), out version))
            {
                version = System.Version.Parse(Application.version);
            }
            _compatibleAppVersion = version;
        }
    }
}

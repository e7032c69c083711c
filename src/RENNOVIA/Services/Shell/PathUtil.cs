/*
 * Builds the storage paths for the shell's config file and asset bundles. A cached base of
 * "shell/<appStore>/<appTag>/" is extended with the compatible app version and the build mode. The
 * version part is rebuilt whenever RemoteSettingsManager reports a different compatible version.
 */
using System.Text;

namespace RENNOVIA.Services.Shell
{
    public static class PathUtil
    {
        private const string filename = "config.json";
        private const string BuildMode = "release";

        private static string _basePath = string.Empty;
        private static string _appPath = string.Empty;
        private static System.Version _version;

        /// <summary>
        /// Built once on first read and then reused, so later changes to the store or app tag
        /// settings are not picked up.
        /// </summary>
        private static string basePath
        {
            get
            {
                if(string.IsNullOrEmpty(_basePath))
                {
                    var sb = new StringBuilder("shell/", 200);
                    sb.Append(PrjSettings.instance.activePlatformSettings.appStore);
                    sb.Append('/');
                    sb.Append(AppSettings.instance.appInfo.appTag);
                    sb.Append('/');
                    _basePath = sb.ToString();
                }
                return _basePath;
            }
        }
        private static string appPath
        {
            get
            {
                // Rebuilt when empty or when the compatible version differs from the one used last
                // time. For example, version 1.2.3 gives
                // "shell/<appStore>/<appTag>/1.2.3/release/".
                if (string.IsNullOrEmpty(_appPath) || RemoteSettingsManager.GetCompatibleAppVersion != _version)
                {
                    _version = RemoteSettingsManager.GetCompatibleAppVersion;
                    var sb = new StringBuilder(basePath, 100);
                    sb.Append(_version.ToString(3));
                    sb.Append('/');
                    sb.Append(BuildMode);
                    sb.Append('/');
                    _appPath = sb.ToString();
                }
                return _appPath;
            }
        }

        public static string GetConfigPath()
        {
            return appPath + filename;
        }
        /// <summary>
        /// Returns null when there is no bundle or its name is empty; otherwise the path is
        /// appPath, then Subpath, a slash and Name.
        /// </summary>
        public static string GetBundlePath(BundleInfo bundleInfo)
        {
            if (bundleInfo == null || string.IsNullOrEmpty(bundleInfo.Name)) return null;

            return appPath + bundleInfo.Subpath + "/" + bundleInfo.Name;
        }
        public static string GetBundlePath(BundleVersion bundleVersion)
        {
            if (bundleVersion == null || string.IsNullOrEmpty(bundleVersion.Name)) return null;

            return appPath + bundleVersion.Subpath + "/" + bundleVersion.Name;
        }
    }
}

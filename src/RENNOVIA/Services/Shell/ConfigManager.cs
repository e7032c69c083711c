using RENNOVIA.FileStorage;
using UnityEngine;

namespace RENNOVIA.Services.Shell
{
    /// <summary>
    /// Fetches the shell config (PathUtil.GetConfigPath) from the storage service of the SHELL set,
    /// at Init and again when a remote settings update moves it to another path, and raises
    /// OnUpdated with each config read.
    /// </summary>
    public static class ConfigManager
    {
        public delegate void OnUpdatedContainer(BundleVersions bundleVersions);
        public static event OnUpdatedContainer OnUpdated;

        public static BundleVersions bundleVersions { get; private set; }

        private static bool _isInited;
        private static string _requestedPath;

        public static void Init()
        {
            if (_isInited) return;
            _isInited = true;
            RemoteSettings.Updated += RequestConfig;
            RequestConfig();
        }

        private static void RequestConfig()
        {
            string path = PathUtil.GetConfigPath();
            if (path == _requestedPath) return;
            _requestedPath = path;
            UnityEngine.Debug.Log("ConfigManager: requesting " + path);
            FileLoader.GetTextBlob(FileLoader.LoadSet.SHELL, response =>
            {
                if (response.IsError)
                {
                    UnityEngine.Debug.LogError("ConfigManager: can't load " + path + ": " + response.StatusCode + " " + response.ErrorMessage);
                    // A later update may ask for it again.
                    _requestedPath = null;
                    return;
                }
                BundleVersions versions;
                try
                {
                    versions = JsonUtility.FromJson<BundleVersions>(response.Content);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("ConfigManager: can't read " + path + ": " + e.Message);
                    return;
                }
                bundleVersions = versions;
                if (OnUpdated != null)
                {
                    OnUpdated(bundleVersions);
                }
            }, path);
        }
    }
}

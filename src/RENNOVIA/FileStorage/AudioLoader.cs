using RESTClient;
using UnityEngine;
using BundleVersion = RENNOVIA.Services.Shell.BundleVersion;

namespace RENNOVIA.FileStorage
{
    /// <summary>
    /// Downloads a voice bundle (one per language, named after it) from the storage service that
    /// AppSettings.FileStorage names for audio. The bundle is kept in the bundle cache under the
    /// app's asset bundle code, so a later start reads it from there.
    /// </summary>
    public static class AudioLoader
    {
        private const string AudioFolder = "audio/";

        /// <summary>
        /// Starts the download, tried up to attempts times with retryDelay seconds between tries;
        /// null when the app has no client for the audio storage service.
        /// </summary>
        public static DownloadingProgress GetAssetBundle(string bundleName, int attempts, float retryDelay)
        {
            var version = new BundleVersion { Name = bundleName, Subpath = AudioFolder };
            var hash = new Hash128(0, 0, 0, (uint)AppSettings.instance.appInfo.assetBundleCode);
            System.Func<RestRequest> createRequest = () => FileLoader.GetAssetBundleRequest(FileLoader.LoadSet.AUDIO, AudioFolder + bundleName, hash, version.CRC);
            RestRequest request = createRequest();
            if (request == null)
            {
                return null;
            }
            return new DownloadingProgress(request, version, createRequest, attempts, retryDelay);
        }
    }
}

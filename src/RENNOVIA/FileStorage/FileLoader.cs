using System;
using RESTClient;
using UnityEngine;
using OVH.StorageServices;

namespace RENNOVIA.FileStorage
{
    /// <summary>
    /// Fetches the app's files from object storage with plain GETs of the stored objects. Each part
    /// of the app (LoadSet) is served by the storage service the app settings choose for it.
    /// Answers come through the callback once the request is over, on a later frame.
    /// </summary>
    public static class FileLoader
    {
        public enum LoadSet
        {
            SHELL,
            CROSS_PROMO,
            AUDIO
        }

        /// <summary>
        /// The service chosen in AppSettings.FileStorage for the set (the settings' defaults when
        /// the app settings have no file storage part).
        /// </summary>
        public static MageAppStorageServices GetStorageType(LoadSet loadSet)
        {
            AppSettings.FileStorageSettings settings = AppSettings.instance.FileStorage ?? new AppSettings.FileStorageSettings();
            switch (loadSet)
            {
                case LoadSet.SHELL:       return settings.StorageForShell;
                case LoadSet.CROSS_PROMO: return settings.StorageForCrossPromo;
                case LoadSet.AUDIO:       return settings.StorageForAudioLoader;
                default:                  return settings.defaultStorage;
            }
        }

        /// <summary>
        /// The file at resourcePath as text (RestResponse.Content).
        /// </summary>
        public static void GetTextBlob(LoadSet loadSet, Action<RestResponse> callback, string resourcePath)
        {
            string error;
            StorageServiceBase service = GetService(loadSet, out error);
            if (service == null)
            {
                callback(new RestResponse(true, 0, error, resourcePath, null));
                return;
            }
            service.GetTextBlob(callback, resourcePath);
        }

        /// <summary>
        /// The asset bundle at resourcePath. With a valid hash it is kept in the bundle cache under
        /// its file name and that version, and read from there while it is cached; crc 0 skips the
        /// check of the data.
        /// </summary>
        public static void GetAssetBundle(LoadSet loadSet, Action<IRestResponse<AssetBundle>> callback, string resourcePath, Hash128 hash, uint crc)
        {
            string error;
            StorageServiceBase service = GetService(loadSet, out error);
            if (service == null)
            {
                callback(new RestResponse<AssetBundle>(true, 0, error, resourcePath, null, null, 0));
                return;
            }
            service.GetAssetBundle(callback, resourcePath, hash, crc);
        }

        /// <summary>
        /// The request for the asset bundle at resourcePath, not sent yet (cached as GetAssetBundle
        /// does); null when the app has no client for the set's service.
        /// </summary>
        public static RestRequest GetAssetBundleRequest(LoadSet loadSet, string resourcePath, Hash128 hash, uint crc)
        {
            string error;
            StorageServiceBase service = GetService(loadSet, out error);
            return service != null ? service.GetAssetBundleRequest(resourcePath, hash, crc) : null;
        }

        /// <summary>
        /// The set's storage service; null, with the error in error, when the app has no client
        /// for that service (only OVH is part of the app).
        /// </summary>
        private static StorageServiceBase GetService(LoadSet loadSet, out string error)
        {
            MageAppStorageServices storage = GetStorageType(loadSet);
            if (storage != MageAppStorageServices.OVH)
            {
                error = "FileLoader: no client for storage service " + storage.ConvertToString();
                Debug.LogError(error);
                return null;
            }
            error = null;
            return StorageServiceClient.Create().GetBlobService();
        }
    }
}

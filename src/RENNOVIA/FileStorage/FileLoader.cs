using System;
using RESTClient;
using UnityEngine;
using UnityEngine.Networking;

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
            CROSS_PROMO
        }

        private static string _ovhAccountKey;
        private static string _ovhUrlKey;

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
                default:                  return settings.defaultStorage;
            }
        }

        /// <summary>
        /// The base URL of the app's objects on the OVH storage: the remote settings' ovhUrl (else
        /// the public OVH endpoint), then AUTH_&lt;account&gt;/U3D/, the account being the remote
        /// settings' ovhAcc or else the brand's account. The same endpoint as
        /// OVH.StorageServices.StorageServiceClient.PrimaryEndpoint, read again on each call.
        /// </summary>
        public static string GetOvhEndpoint()
        {
            if (string.IsNullOrEmpty(_ovhAccountKey)) { _ovhAccountKey = new RennoviaAnalyticsKey("ss", "ovhAcc").SetStore().ToString(); }
            if (string.IsNullOrEmpty(_ovhUrlKey)) { _ovhUrlKey = new RennoviaAnalyticsKey("ss", "ovhUrl").SetStore().ToString(); }

            string account = RemoteSettings.GetString(_ovhAccountKey, string.Empty);
            if (string.IsNullOrEmpty(account))
            {
                account = PrjSettings.instance.brand == MageAppBrand.BELDERO ? "<OVH_BRAND_ACCOUNT_ID>" : "<OVH_ACCOUNT_ID>";
            }

            string url = RemoteSettings.GetString(_ovhUrlKey, string.Empty);
            if (string.IsNullOrEmpty(url)) { url = "https://storage.de1.cloud.ovh.net/v1/"; }

            return url + "AUTH_" + account + "/U3D/";
        }

        /// <summary>
        /// The file at resourcePath as text (RestResponse.Content).
        /// </summary>
        public static void GetTextBlob(LoadSet loadSet, Action<RestResponse> callback, string resourcePath)
        {
            string url;
            if (!TryGetUrl(loadSet, resourcePath, out url))
            {
                callback(new RestResponse(true, 0, url, resourcePath, null));
                return;
            }

            RestRequest request = new RestRequest(url, Method.GET);
            request.Send().completed += x => request.GetText(callback);
        }

        /// <summary>
        /// The asset bundle at resourcePath. With a valid hash it is kept in the bundle cache under
        /// its file name and that version, and read from there while it is cached; crc 0 skips the
        /// check of the data.
        /// </summary>
        public static void GetAssetBundle(LoadSet loadSet, Action<IRestResponse<AssetBundle>> callback, string resourcePath, Hash128 hash, uint crc)
        {
            string url;
            if (!TryGetUrl(loadSet, resourcePath, out url))
            {
                callback(new RestResponse<AssetBundle>(true, 0, url, resourcePath, null, null, 0));
                return;
            }

            RestRequest request = new RestRequest(UnityWebRequestAssetBundle.GetAssetBundle(url, hash, crc));
            request.Send().completed += x => request.GetAssetBundle(callback);
        }

        /// <summary>
        /// The object's URL on the set's service; false, with the error in url, when the app has no
        /// client for that service (only OVH is part of the app).
        /// </summary>
        private static bool TryGetUrl(LoadSet loadSet, string resourcePath, out string url)
        {
            MageAppStorageServices storage = GetStorageType(loadSet);
            if (storage != MageAppStorageServices.OVH)
            {
                url = "FileLoader: no client for storage service " + storage.ConvertToString();
                Debug.LogError(url);
                return false;
            }
            url = UrlHelper.BuildQuery(GetOvhEndpoint(), (System.Collections.Generic.Dictionary<string, string>)null, resourcePath);
            return true;
        }
    }
}

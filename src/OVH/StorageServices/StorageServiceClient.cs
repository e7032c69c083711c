/*
 * Builds a RestClient whose base URL is the storage endpoint for one account. Create reads the
 * account and base URL from remote settings, falling back to built-in values. The remote-settings
 * keys are computed on first use and cached in static fields. GetBlobService wraps the client in a
 * StorageService.
 */
using UnityEngine;
using RESTClient;
using System;

namespace OVH.StorageServices
{
    public sealed class StorageServiceClient : RestClient
    {
        #region Fields

        private string account;
        private byte[] key;
        private static string _OVH_SERVER_ACC_KEY = string.Empty;
        private static string _OVH_SERVER_URL_KEY = string.Empty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Private, so instances come from Create. An empty account is logged and leaves the
        /// account field null.
        /// </summary>
        private StorageServiceClient(string url, string account)
            : base(url, false)
        {
            if (string.IsNullOrEmpty(account) == false)
            {
                this.account = account;
            }
            else
            {
                Debug.LogError("No account!!!");
            }
        }

        #endregion Constructors


        #region Propeties

        /// <summary>
        /// Computed on first access and cached; later reads reuse the stored string while it is
        /// non-empty.
        /// </summary>
        static string OVH_SERVER_ACC_KEY
        {
            get
            {
                if (string.IsNullOrEmpty(_OVH_SERVER_ACC_KEY)) { _OVH_SERVER_ACC_KEY = new RennoviaAnalyticsKey("ss", "ovhAcc").SetStore().ToString(); }
                return _OVH_SERVER_ACC_KEY;
            }
        }

        static string OVH_SERVER_URL_KEY
        {
            get
            {
                if (string.IsNullOrEmpty(_OVH_SERVER_URL_KEY)) { _OVH_SERVER_URL_KEY = new RennoviaAnalyticsKey("ss", "ovhUrl").SetStore().ToString(); }
                return _OVH_SERVER_URL_KEY;
            }
        }

        public string Account { get { return account; } }

        public byte[] Key { get { return key; } }

        #endregion


        #region Methods

        public static StorageServiceClient Create()
        {
            // Falls back to a built-in account that depends on the project's brand setting when
            // the remote setting is empty.
            var account = RemoteSettings.GetString(OVH_SERVER_ACC_KEY, string.Empty);

            if (string.IsNullOrEmpty(account))
            {
                if (PrjSettings.instance.brand == MageAppBrand.BELDERO) { account = "<OVH_BRAND_ACCOUNT_ID>"; }
                else { account = "<OVH_ACCOUNT_ID>"; }
            }

            var primaryEndPoint = GetPrimaryEndpoint(account);
            return new StorageServiceClient(primaryEndPoint, account);
        }

        public StorageService GetBlobService()
        {
            return new StorageService(this);
        }

        /// <summary>
        /// Re-reads remote settings, so the result can differ from the base URL the client was
        /// created with.
        /// </summary>
        public string PrimaryEndpoint()
        {
            return GetPrimaryEndpoint(this.account);
        }

        private static string GetPrimaryEndpoint(string account)
        {
            var url = RemoteSettings.GetString(OVH_SERVER_URL_KEY, String.Empty);

            if (string.IsNullOrEmpty(url)) { url = "https://storage.de1.cloud.ovh.net/v1/"; }

            // The URL is joined without adding a slash, so a remote URL must end with "/"; a URL
            // "X/" and account "abc" give "X/AUTH_abc/U3D/".
            return url + "AUTH_" + account + "/U3D/";
        }

        #endregion Methods
    }
}

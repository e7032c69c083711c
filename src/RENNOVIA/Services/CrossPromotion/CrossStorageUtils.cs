using System;
using RENNOVIA.FileStorage;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Names of the storage services for logs and analytics (the names of MageAppStorageServices,
    /// e.g. "OVH"), and short reasons for failed server requests.
    /// </summary>
    public static class CrossStorageUtils
    {
        private const string _unknownStorage = "unknown";

        /// <summary>
        /// The service that cross-promotion files are requested from now.
        /// </summary>
        public static string GetCurrentStorageType()
        {
            return FileLoader.GetStorageType(FileLoader.LoadSet.CROSS_PROMO).ConvertToString();
        }

        /// <summary>
        /// The service a request went to, told by its URL; "unknown" if it belongs to none of them.
        /// </summary>
        public static string GetStorageTypeFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) { return _unknownStorage; }

            if (url.StartsWith(OVH.StorageServices.StorageServiceClient.Create().PrimaryEndpoint(), StringComparison.OrdinalIgnoreCase)) { return MageAppStorageServices.OVH.ConvertToString(); }

            return _unknownStorage;
        }

        /// <summary>
        /// The HTTP status when the server answered ("404"), else the transport error
        /// ("Cannot connect to destination host"), else "noResponse".
        /// </summary>
        public static string ParseErrorFromServerResponce(long statusCode, string errorMessage)
        {
            if (statusCode > 0) { return statusCode.ToString(); }
            return string.IsNullOrEmpty(errorMessage) ? "noResponse" : errorMessage;
        }
    }
}

using System.Collections.Generic;
using RESTClient;
using UnityEngine;
using UnityEngine.Networking;

namespace OVH.StorageServices
{
    /// <summary>
    /// Builds the requests of a StorageServiceClient: the object's URL is the client's primary
    /// endpoint joined with the object's path (and query), with the given headers. The objects are
    /// public, so no credentials are added.
    /// </summary>
    public static class Auth
    {
        /// <summary>A GET whose body is kept as it arrives (text, JSON, XML, bytes).</summary>
        public static RestRequest GetAuthorizedStorageRequest(StorageServiceClient client, string resourcePath)
        {
            return CreateAuthorizedStorageRequest(client, Method.GET, resourcePath);
        }

        public static RestRequest GetAuthorizedStorageRequestTexture(StorageServiceClient client, string resourcePath)
        {
            return new RestRequest(UnityWebRequestTexture.GetTexture(Url(client, resourcePath, null)));
        }

        public static RestRequest GetAuthorizedStorageRequestAudioClip(StorageServiceClient client, string resourcePath, AudioType audioType)
        {
            return new RestRequest(UnityWebRequestMultimedia.GetAudioClip(Url(client, resourcePath, null), audioType));
        }

        /// <summary>An asset bundle, not cached.</summary>
        public static RestRequest GetAuthorizedStorageRequestAssetBundle(StorageServiceClient client, string resourcePath, uint crc = 0)
        {
            return new RestRequest(UnityWebRequestAssetBundle.GetAssetBundle(Url(client, resourcePath, null), crc));
        }

        /// <summary>An asset bundle cached under its file name and version number.</summary>
        public static RestRequest GetAuthorizedStorageRequestAssetBundle(StorageServiceClient client, string resourcePath, uint version, uint crc)
        {
            return new RestRequest(UnityWebRequestAssetBundle.GetAssetBundle(Url(client, resourcePath, null), version, crc));
        }

        /// <summary>An asset bundle cached under its file name and version hash.</summary>
        public static RestRequest GetAuthorizedStorageRequestAssetBundle(StorageServiceClient client, string resourcePath, Hash128 hash, uint crc)
        {
            return new RestRequest(UnityWebRequestAssetBundle.GetAssetBundle(Url(client, resourcePath, null), hash, crc));
        }

        /// <summary>An asset bundle cached under the given name and hash.</summary>
        public static RestRequest GetAuthorizedStorageRequestAssetBundle(StorageServiceClient client, string resourcePath, CachedAssetBundle cachedAssetBundle, uint crc)
        {
            return new RestRequest(UnityWebRequestAssetBundle.GetAssetBundle(Url(client, resourcePath, null), cachedAssetBundle, crc));
        }

        /// <summary>
        /// A request of any method; contentLength is the size of the body that the caller adds
        /// (0 for none), sent as its Content-Length.
        /// </summary>
        public static RestRequest CreateAuthorizedStorageRequest(StorageServiceClient client, Method method, string resourcePath, Dictionary<string, string> queryParams = null, Dictionary<string, string> headers = null, int contentLength = 0)
        {
            var request = new RestRequest(Url(client, resourcePath, queryParams), method);
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.Request.SetRequestHeader(header.Key, header.Value);
                }
            }
            if (contentLength > 0)
            {
                request.Request.SetRequestHeader("Content-Length", contentLength.ToString());
            }
            return request;
        }

        private static string Url(StorageServiceClient client, string resourcePath, Dictionary<string, string> queryParams)
        {
            return UrlHelper.BuildQuery(client.PrimaryEndpoint(), queryParams, resourcePath);
        }
    }
}

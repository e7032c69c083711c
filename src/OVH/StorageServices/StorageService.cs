/*
 * Fetches, uploads and deletes storage objects through authorized requests that Auth builds from
 * the shared client. Each getter builds a request, sends it, and when the send operation completes
 * hands the request to a result helper that calls the callback. The getters return before any
 * result exists. All uploads go through PutBlob, and PutBlob and DeleteBlob join the resource path
 * and filename the same way. Only the asset-bundle and byte getters, and GetAssetBundleRequest,
 * normalize the path with CheckPath; the text, JSON, XML, image and audio getters pass it as
 * given.
 */
using System;
using UnityEngine;
using RESTClient;
using RENNOVIA.FileStorage;

namespace OVH.StorageServices
{
    using System.Collections.Generic;
    using System.IO;

    public class StorageService : StorageServiceBase
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor and passed to every Auth call, so every request goes to this
        /// client's endpoint and account.
        /// </summary>
        private StorageServiceClient client;

        #endregion Fields

        #region Constructors

        public StorageService(StorageServiceClient client)
        {
            this.client = client;
        }

        #endregion Constructors

        #region Methods

        public override void GetTextBlob(System.Action<RestResponse> callback, string resourcePath = "")
        {
            var request = Auth.GetAuthorizedStorageRequest(client, resourcePath);
            // The handler is attached to the send operation's completion, so the callback runs
            // later and never inside this call.
            request.Send().completed += x => request.GetText(callback);
        }

        public override void GetJsonBlob<T>(Action<IRestResponse<T>> callback, string resourcePath = "")
        {
            var request = Auth.GetAuthorizedStorageRequest(client, resourcePath);
            request.Send().completed += x => request.ParseJson(callback);
        }

        public override void GetJsonArrayBlob<T>(Action<IRestResponse<T[]>> callback, string resourcePath = "")
        {
            var request = Auth.GetAuthorizedStorageRequest(client, resourcePath);
            request.Send().completed += x => request.ParseJsonArray(callback);
        }

        public override void GetXmlBlob<T>(Action<IRestResponse<T>> callback, string resourcePath = "")
        {
            var request = Auth.GetAuthorizedStorageRequest(client, resourcePath);
            request.Send().completed += x =>
            {
                request.ParseXML<T>(callback);
            };
        }

        public override void GetImageBlob(Action<IRestResponse<Texture>> callback, string resourcePath = "")
        {
            // Uses a texture-specific request builder so the response can be read as a Texture by
            // GetTexture.
            var request = Auth.GetAuthorizedStorageRequestTexture(client, resourcePath);
            request.Send().completed += x => request.GetTexture(callback);
        }

        public override void GetAudioBlob(Action<IRestResponse<AudioClip>> callback, string resourcePath = "")
        {
            // The clip type is fixed to WAV here, whatever the resource path's extension.
            var request = Auth.GetAuthorizedStorageRequestAudioClip(client, resourcePath, AudioType.WAV);
            request.Send().completed += x => request.GetAudioClip(callback);
        }

        public override void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath = "")
        {
            // An empty or null path is logged by CheckPath and replaced with an empty string, but
            // the request is still built and sent.
            resourcePath = this.CheckPath(resourcePath);
            var request = Auth.GetAuthorizedStorageRequestAssetBundle(client, resourcePath);
            request.Send().completed += x => request.GetAssetBundle(callback);
        }


        /// <summary>
        /// These overloads differ only in the version, hash, cached-bundle and crc values they
        /// forward to Auth.
        /// </summary>
        public override void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, uint crc)
        {
            resourcePath = this.CheckPath(resourcePath);
            var request = Auth.GetAuthorizedStorageRequestAssetBundle(client, resourcePath, crc);
            request.Send().completed += x => request.GetAssetBundle(callback);
        }

        public override void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, uint version, uint crc)
        {
            resourcePath = this.CheckPath(resourcePath);
            var request = Auth.GetAuthorizedStorageRequestAssetBundle(client, resourcePath, version, crc);
            request.Send().completed += x => request.GetAssetBundle(callback);
        }

        public override void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, Hash128 hash, uint crc)
        {
            resourcePath = this.CheckPath(resourcePath);
            var request = Auth.GetAuthorizedStorageRequestAssetBundle(client, resourcePath, hash, crc);
            request.Send().completed += x => request.GetAssetBundle(callback);
        }

        public override void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, CachedAssetBundle cachedAssetBundle, uint crc)
        {
            resourcePath = this.CheckPath(resourcePath);
            var request = Auth.GetAuthorizedStorageRequestAssetBundle(client, resourcePath, cachedAssetBundle, crc);
            request.Send().completed += x => request.GetAssetBundle(callback);
        }

        public override void GetBlob(System.Action<IRestResponse<byte[]>> callback, string resourcePath = "")
        {
            resourcePath = this.CheckPath(resourcePath);
            var request = Auth.GetAuthorizedStorageRequest(client, resourcePath);
            request.Send().completed += x => request.GetBytes(callback);
        }

        /// <summary>
        /// Returns the request without sending it, so the caller must call Send and read the result
        /// itself.
        /// </summary>
        public override RestRequest GetAssetBundleRequest(string resourcePath, Hash128 hash, uint crc)
        {
            resourcePath = this.CheckPath(resourcePath);
            return Auth.GetAuthorizedStorageRequestAssetBundle(client, resourcePath, hash, crc);
        }

        public override void PutTextBlob(System.Action<RestResponse> callback, string text, string resourcePath, string filename, string contentType = "text/plain; charset=UTF-8")
        {
            // Text is encoded as UTF-8 before upload, so the byte count can exceed the character
            // count, for example "é" becomes two bytes.
            var bytes = System.Text.Encoding.UTF8.GetBytes(text);
            PutBlob(callback, bytes, resourcePath, filename, contentType);
        }

        public override void PutImageBlob(System.Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType = "image/png")
        {
            PutBlob(callback, bytes, resourcePath, filename, contentType);
        }

        public override void PutAudioBlob(System.Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType = "audio/wav")
        {
            PutBlob(callback, bytes, resourcePath, filename, contentType);
        }

        public override void PutAssetBundle(System.Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType = "application/octet-stream")
        {
            PutBlob(callback, bytes, resourcePath, filename, contentType);
        }

        public override void PutBlob(System.Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType, Method method = Method.PUT)
        {
            // The body length is taken up front and passed to the request builder along with the
            // headers; bytes must not be null.
            var bytesLength = bytes.Length;
            var headers = new Dictionary<string, string>();
            // Only the bare name is kept, so "a/b/c.png" is stored as "c.png" under resourcePath
            // and also named so in the disposition header.
            var fnWithoutPath = Path.GetFileName(filename);
            headers.Add("Content-Type", contentType);
            headers.Add("x-ms-blob-content-disposition", string.Format("attachment; filename=\"{0}\"", fnWithoutPath));
            headers.Add("x-ms-blob-type", "BlockBlob");
            // Joins with one slash: resourcePath "maps" and "c.png" give "maps/c.png", an empty
            // resourcePath gives "c.png". A null resourcePath throws here.
            var filenameWithResPath = resourcePath.Length > 0 ? resourcePath + "/" + fnWithoutPath : fnWithoutPath;
            var request = Auth.CreateAuthorizedStorageRequest(client, method, filenameWithResPath, null, headers, bytesLength);
            request.AddBody(bytes, contentType);
            request.Send().completed += x => request.Result(callback);
        }

        public override void DeleteBlob(System.Action<RestResponse> callback, string resourcePath, string filename)
        {
            // Unlike PutBlob, the filename keeps any directory part it carries.
            var filenameWithResPath = resourcePath.Length > 0 ? resourcePath + "/" + filename : filename;
            var request = Auth.CreateAuthorizedStorageRequest(client, Method.DELETE, filenameWithResPath);
            request.Send().completed += x => request.Result(callback);
        }

        /// <summary>
        /// Collapses doubled slashes and trims one leading and one trailing slash. For example
        /// "//a//b/" becomes "/a/b/", then "a/b/", then "a/b".
        /// </summary>
        private string CheckPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("BlobService: error in path. it is empty.");
                return string.Empty;
            }

            path = path.Replace("///", "/");
            path = path.Replace("//", "/");
            if (path[0] == '/')
            {
                path = path.Remove(0, 1);
            }
            // The length check matters because an input of "/" is empty after the leading slash is
            // removed.
            if (path.Length > 0 && path[path.Length - 1] == '/')
            {
                path = path.Remove(path.Length - 1, 1);
            }
            return path;
        }

        #endregion Methods
    }
}

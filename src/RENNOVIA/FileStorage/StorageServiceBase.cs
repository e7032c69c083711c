/*
 * Declares the abstract contract that each storage backend of the app implements. Callers choose a
 * member by the kind of result they want, and a subclass builds the request and hands the typed
 * response to the callback. Reads take one resourcePath that defaults to empty, while writes and
 * the delete need both a path and a file name. GetAssetBundleRequest is the only member that
 * returns a request instead of taking a callback.
 */
using System;
using RESTClient;
using UnityEngine;

namespace RENNOVIA.FileStorage
{
    /// <summary>
    /// What every object-storage service of the app offers: GETs of an object as text, JSON, XML,
    /// image, audio, asset bundle or bytes, PUTs and DELETE. Answers come through the callback once
    /// the request is over.
    /// </summary>
    public abstract class StorageServiceBase
    {
        public abstract void GetTextBlob(Action<RestResponse> callback, string resourcePath = "");
        public abstract void GetJsonBlob<T>(Action<IRestResponse<T>> callback, string resourcePath = "");
        public abstract void GetJsonArrayBlob<T>(Action<IRestResponse<T[]>> callback, string resourcePath = "");
        public abstract void GetXmlBlob<T>(Action<IRestResponse<T>> callback, string resourcePath = "");
        public abstract void GetImageBlob(Action<IRestResponse<Texture>> callback, string resourcePath = "");
        public abstract void GetAudioBlob(Action<IRestResponse<AudioClip>> callback, string resourcePath = "");
        public abstract void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath = "");
        public abstract void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, uint crc);
        /// <summary>
        /// Unlike the first asset-bundle overload, these have no default for resourcePath, so a
        /// crc, and a version, hash or cached-bundle argument, always comes with an explicit path.
        /// </summary>
        public abstract void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, uint version, uint crc);
        public abstract void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, Hash128 hash, uint crc);
        public abstract void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, CachedAssetBundle cachedAssetBundle, uint crc);
        public abstract void GetBlob(Action<IRestResponse<byte[]>> callback, string resourcePath = "");
        /// <summary>The request for an asset bundle, not sent yet.</summary>
        public abstract RestRequest GetAssetBundleRequest(string resourcePath, Hash128 hash, uint crc);
        /// <summary>
        /// Each typed put supplies a default content type that a caller can override.
        /// </summary>
        public abstract void PutTextBlob(Action<RestResponse> callback, string text, string resourcePath, string filename, string contentType = "text/plain; charset=UTF-8");
        public abstract void PutImageBlob(Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType = "image/png");
        public abstract void PutAudioBlob(Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType = "audio/wav");
        public abstract void PutAssetBundle(Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType = "application/octet-stream");
        /// <summary>
        /// PutBlob has no default content type and also takes the HTTP method, which is PUT unless
        /// another is given.
        /// </summary>
        public abstract void PutBlob(Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename, string contentType, Method method = Method.PUT);
        /// <summary>
        /// Like the puts, and unlike the gets, the object is named by resourcePath and filename
        /// together.
        /// </summary>
        public abstract void DeleteBlob(Action<RestResponse> callback, string resourcePath, string filename);
    }
}

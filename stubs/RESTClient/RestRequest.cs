// Stand-in for the REST client library's RestRequest: one UnityWebRequest, sent once; its outcome is read into a RestResponse (body as text) or an IRestResponse<AssetBundle>,
// handed to the caller's callback, after which the request is disposed.
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace RESTClient
{
    public class RestRequest : IDisposable
    {
        public RestRequest(UnityWebRequest request)
        {
            Request = request;
        }

        /// <summary>A request whose body is kept as it arrives.</summary>
        public RestRequest(string url, Method method)
            : this(new UnityWebRequest(url, method.ToString()) { downloadHandler = new DownloadHandlerBuffer() })
        {
        }

        public UnityWebRequest Request { get; private set; }

        public UnityWebRequestAsyncOperation Send()
        {
            return Request.SendWebRequest();
        }

        public bool IsError { get { return Request.isNetworkError || Request.isHttpError; } }

        /// <summary>The body as text, also when the server answered with an error.</summary>
        public void GetText(Action<RestResponse> callback)
        {
            string content = Request.downloadHandler != null ? Request.downloadHandler.text : null;
            var response = new RestResponse(IsError, Request.responseCode, Request.error, Request.url, content);
            Finish(callback, response);
        }

        /// <summary>The bundle the request's DownloadHandlerAssetBundle holds; null data when there is none.</summary>
        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback)
        {
            var handler = Request.downloadHandler as DownloadHandlerAssetBundle;
            AssetBundle bundle = handler != null ? handler.assetBundle : null;
            string error = handler == null && Request.error == null ? "The request has no asset bundle download handler" : Request.error;
            var response = new RestResponse<AssetBundle>(IsError, Request.responseCode, error, Request.url, null, bundle, Request.downloadedBytes);
            Finish(callback, response);
        }

        void Finish<T>(Action<T> callback, T response)
        {
            try
            {
                if (callback != null)
                {
                    callback(response);
                }
            }
            finally
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            Request.Dispose();
        }
    }
}

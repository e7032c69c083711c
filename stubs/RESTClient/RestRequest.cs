// Stand-in for the REST client library's RestRequest: one UnityWebRequest, sent once; its outcome is read into a RestResponse (body as text) or an IRestResponse<T>
// (JSON, a JSON array, XML, bytes, a texture, an audio clip, an asset bundle), handed to the caller's callback, after which the request is disposed.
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

        /// <summary>The body to send (PUT), with its Content-Type.</summary>
        public void AddBody(byte[] bytes, string contentType)
        {
            Request.uploadHandler = new UploadHandlerRaw(bytes) { contentType = contentType };
        }

        /// <summary>The outcome alone (status, error, body text): for PUT and DELETE.</summary>
        public void Result(Action<RestResponse> callback) { GetText(callback); }

        public void GetBytes(Action<IRestResponse<byte[]>> callback)
        {
            byte[] data = IsError || Request.downloadHandler == null ? null : Request.downloadHandler.data;
            Finish(callback, Typed(data, null));
        }

        /// <summary>The body read by JsonUtility; a body it can not read is an error.</summary>
        public void ParseJson<T>(Action<IRestResponse<T>> callback)
        {
            Finish(callback, Parse(text => JsonUtility.FromJson<T>(text)));
        }

        /// <summary>A JSON array body, read through the Wrapper JsonUtility needs for arrays.</summary>
        public void ParseJsonArray<T>(Action<IRestResponse<T[]>> callback)
        {
            Finish(callback, Parse(text => JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + text + "}").array));
        }

        public void ParseXML<T>(Action<IRestResponse<T>> callback)
        {
            Finish(callback, Parse(text => XmlHelper.FromXml<T>(text)));
        }

        public void GetTexture(Action<IRestResponse<Texture>> callback)
        {
            var handler = Request.downloadHandler as DownloadHandlerTexture;
            Finish(callback, Typed<Texture>(handler != null ? handler.texture : null, null));
        }

        public void GetAudioClip(Action<IRestResponse<AudioClip>> callback)
        {
            var handler = Request.downloadHandler as DownloadHandlerAudioClip;
            Finish(callback, Typed(handler != null ? handler.audioClip : null, null));
        }

        RestResponse<T> Parse<T>(Func<string, T> read)
        {
            if (IsError) return Typed(default(T), null);
            string text = Request.downloadHandler.text;
            try { return Typed(read(text), null); }
            catch (Exception e) when (!(e is OutOfMemoryException)) { return Typed(default(T), e.Message); }
        }

        /// <summary>A response of data; a parse error (parseError) makes it an error too.</summary>
        RestResponse<T> Typed<T>(T data, string parseError)
        {
            string content = Request.downloadHandler is DownloadHandlerBuffer ? Request.downloadHandler.text : null;
            return new RestResponse<T>(IsError || parseError != null, Request.responseCode, parseError ?? Request.error, Request.url, content, data, Request.downloadedBytes);
        }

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

using System;
using BundleVersion = RENNOVIA.Services.Shell.BundleVersion;
using RESTClient;
using UnityEngine;

namespace RENNOVIA.FileStorage
{
    /// <summary>
    /// One asset bundle download, sent at once and tried up to its attempts: a failed attempt is
    /// tried again with a fresh request from the factory, after the retry delay, except when the
    /// server has no such file (404). OnComplited is raised after every attempt; Attempts tells how
    /// many are left (0 once the download has failed for good), isDone that the download is over.
    /// </summary>
    public class DownloadingProgress
    {
        public delegate void OnComplitedContainer(DownloadingProgress downloadingProgress);

        public event OnComplitedContainer OnComplited;

        private RestRequest _request;
        private readonly Func<RestRequest> _createRequest;
        private readonly float _retryDelay;

        public DownloadingProgress(RestRequest request, BundleVersion bundleVersion, Func<RestRequest> createRequest, int attempts, float retryDelay = 0f)
        {
            bundleInfo = bundleVersion;
            _createRequest = createRequest;
            _retryDelay = retryDelay;
            Attempts = attempts;
            Send(request);
        }

        public BundleVersion bundleInfo { get; private set; }

        public string name { get { return bundleInfo != null ? bundleInfo.Name : string.Empty; } }

        public int Attempts { get; private set; }

        public bool isDone { get; private set; }

        public AssetBundle result { get; private set; }

        /// <summary>The HTTP status of the last attempt (0 when the server was not reached).</summary>
        public long responseCode { get; private set; }

        private void Send(RestRequest request)
        {
            _request = request;
            _request.Send().completed += x => _request.GetAssetBundle(OnResponse);
        }

        private void OnResponse(IRestResponse<AssetBundle> response)
        {
            Attempts--;
            responseCode = response.StatusCode;
            result = response.Data;
            if (result == null && responseCode == 404)
            {
                Attempts = 0;
            }
            if (result == null)
            {
                Debug.Log("DownloadingProgress: " + name + ": " + (response.ErrorMessage ?? "no asset bundle") + "; attempts left: " + Math.Max(Attempts, 0));
            }
            isDone = result != null || Attempts <= 0;
            if (!isDone)
            {
                Retry();
            }
            if (OnComplited != null)
            {
                OnComplited(this);
            }
        }

        private void Retry()
        {
            if (_retryDelay <= 0f)
            {
                Send(_createRequest());
                return;
            }
            var host = new GameObject("DownloadingProgress: " + name);
            UnityEngine.Object.DontDestroyOnLoad(host);
            host.AddComponent<RetryHost>().StartCoroutine(MgCoroutineHelper.WaitThenCallback(_retryDelay, () =>
            {
                UnityEngine.Object.Destroy(host);
                Send(_createRequest());
            }));
        }

        /// <summary>Runs the wait before a retry.</summary>
        private class RetryHost : MonoBehaviour
        {
        }
    }
}

using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// The end of one bundle load (CrossBundleLoader): on success the bundle and the download speed
    /// label; on failure no bundle and the reason.
    /// </summary>
    public class PromoBundleLoadEventArgs : EventArgs
    {
        /// <summary>A failed load; error is the reason sent to analytics.</summary>
        public PromoBundleLoadEventArgs(string bundleName, string storage, int attempt, string error)
        {
            this.bundleName = bundleName;
            this.storage = storage;
            this.attempt = attempt;
            this.error = error;
            downloadSpeed = string.Empty;
        }

        /// <summary>A successful load; downloadSpeed is the speed range label (empty for a cache load).</summary>
        public PromoBundleLoadEventArgs(string bundleName, string storage, int attempt, string downloadSpeed, AssetBundle bundle)
        {
            this.bundleName = bundleName;
            this.storage = storage;
            this.attempt = attempt;
            this.downloadSpeed = downloadSpeed;
            this.bundle = bundle;
            error = string.Empty;
        }

        public string bundleName { get; private set; }
        /// <summary>The storage service the bundle came from; empty for the local cache.</summary>
        public string storage { get; private set; }
        public int attempt { get; private set; }
        public string downloadSpeed { get; private set; }
        public string error { get; private set; }
        public AssetBundle bundle { get; private set; }
    }
}

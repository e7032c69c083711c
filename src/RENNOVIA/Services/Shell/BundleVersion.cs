using System;

namespace RENNOVIA.Services.Shell
{
    /// <summary>
    /// A bundle the app can download: its file name and the subfolder it is stored under.
    /// </summary>
    [Serializable]
    public class BundleInfo
    {
        public string Name;
        public string Subpath;
        public string Hash;
    }

    /// <summary>
    /// A bundle's stored version: the bundle, its version hash (Hash128 text) and the CRC of its file.
    /// </summary>
    [Serializable]
    public class BundleVersion : BundleInfo
    {
        public uint CRC;
    }
}

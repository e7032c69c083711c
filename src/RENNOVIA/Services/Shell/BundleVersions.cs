using System;

namespace RENNOVIA.Services.Shell
{
    /// <summary>
    /// The shell config: {"VersionsInfo": [{"Name", "Subpath", "Hash", "CRC"}, ...]}.
    /// </summary>
    [Serializable]
    public class BundleVersions
    {
        public BundleVersion[] VersionsInfo;

        public BundleVersion Find(BundleInfo bundleInfo)
        {
            return VersionsInfo == null ? null : Array.Find(VersionsInfo, v => v.Equals(bundleInfo));
        }
    }
}

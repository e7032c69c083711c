using System;

namespace RENNOVIA.Services.Shell
{
    /// <summary>
    /// A bundle the app can download: its file name and the subfolder it is stored under.
    /// Two entries are equal when name, subfolder and hash are.
    /// </summary>
    [Serializable]
    public class BundleInfo
    {
        public string Name;
        public string Subpath;
        public string Hash;

        public override bool Equals(object obj)
        {
            var other = obj as BundleInfo;
            return other != null && Name == other.Name && Subpath == other.Subpath && Hash == other.Hash;
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ (Subpath ?? string.Empty).GetHashCode() ^ (Hash ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// "Subpath/Name", with the hash when full.
        /// </summary>
        public virtual string ToDebugStr(bool full = true)
        {
            return Subpath + "/" + Name + (full ? " (hash " + Hash + ")" : string.Empty);
        }
    }

    /// <summary>
    /// A bundle's stored version: the bundle, its version hash (Hash128 text) and the CRC of its file.
    /// </summary>
    [Serializable]
    public class BundleVersion : BundleInfo
    {
        public uint CRC;

        public override string ToDebugStr(bool full = true)
        {
            return base.ToDebugStr(full) + (full ? " crc " + CRC : string.Empty);
        }
    }
}

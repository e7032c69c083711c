// Stand-in for the Unity engine's CachedAssetBundle: the name and version hash a downloaded asset
// bundle is kept under in Caching (in place of its URL's file name).
namespace UnityEngine
{
    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash)
        {
            this.name = name;
            this.hash = hash;
        }

        public string name { get; private set; }
        public Hash128 hash { get; private set; }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// Assets made at run time (materials, textures) that a collection may free: their owners make
    /// them again when they find them gone.
    /// </summary>
    public static class RuntimeAssets
    {
        static readonly List<Object> marked = new List<Object>();

        public static T MarkGC<T>(T asset) where T : Object
        {
            marked.Add(asset);
            return asset;
        }

        /// <summary>
        /// Destroys every marked asset still alive.
        /// </summary>
        public static void GCCollect()
        {
            foreach (Object asset in marked)
            {
                if (asset != null)
                    Object.Destroy(asset);
            }
            marked.Clear();
        }
    }
}

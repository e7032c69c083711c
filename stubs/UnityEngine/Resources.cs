// Stand-in for the Unity engine's Resources: assets read from the Resources/ folder by AssetReader, and the live-object lists.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) { return AssetReader.Load(AssetReader.ResourcesFolder, path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>Nothing is unloaded (a loaded asset stays cached, so a later Load gives the same object); done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }

        /// <summary>Every live object of the type: scene objects active or not, and the loaded assets and prefabs.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var all = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects()) { all.Add(go); all.AddRange(go.components); }
            all.AddRange(AssetReader.Loaded());
            return all.Where(o => o != null && type.IsInstanceOfType(o)).Distinct().ToArray();
        }
    }
}

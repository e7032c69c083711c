// Stand-in for the Unity engine's UnityEngine.SceneManagement: scenes are built by builders the host registers.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        /// <summary>
        /// This stub gives back the handle the scene was made with as its build index. In Unity, a
        /// scene's handle and its build index are separate values.
        /// </summary>
        public int buildIndex { get { return _handle; } }
        public string name { get { return _handle == EngineLoop.activeSceneHandle ? EngineLoop.activeSceneName : EngineLoop.SceneNames().ElementAtOrDefault(_handle); } }
        public override bool Equals(object o) { return o is Scene s && s._handle == _handle; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { EngineLoop.RequestScene(sceneBuildIndex, null, mode == LoadSceneMode.Additive); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.RequestScene(-1, sceneName, mode == LoadSceneMode.Additive); }
        public static Scene GetActiveScene() { return new Scene(EngineLoop.activeSceneHandle); }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void ClearEvents() { sceneLoaded = null; }
    }
}

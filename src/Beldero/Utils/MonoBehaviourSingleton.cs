using System;
using System.Linq;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// How MonoBehaviourSingleton finds its instance: only active objects or inactive ones too, whether
    /// a missing one is created, and whether a created one survives scene loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class MonoBehaviourSingletonAttribute : Attribute
    {
        public MonoBehaviourSingletonAttribute(bool onlyActive, bool autoCreate, bool dontDestroyOnLoad)
        {
            OnlyActive = onlyActive;
            AutoCreate = autoCreate;
            DontDestroyOnLoad = dontDestroyOnLoad;
        }

        public bool OnlyActive { get; set; }
        public bool AutoCreate { get; set; }
        public bool DontDestroyOnLoad { get; set; }
    }

    /// <summary>
    /// Instance is the one set by the subclass, or the one found in the scene, or (AutoCreate) a new
    /// GameObject holding T.
    /// </summary>
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var settings = (MonoBehaviourSingletonAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(MonoBehaviourSingletonAttribute))
                        ?? new MonoBehaviourSingletonAttribute(true, false, false);
                    _instance = settings.OnlyActive
                        ? FindObjectOfType<T>()
                        : SceneObjects.Components<T>(true).FirstOrDefault();
                    if (_instance == null && settings.AutoCreate)
                    {
                        var go = new GameObject(typeof(T).Name);
                        if (settings.DontDestroyOnLoad)
                        {
                            DontDestroyOnLoad(go);
                        }
                        _instance = go.AddComponent<T>();
                    }
                }
                return _instance;
            }
            set { _instance = value; }
        }
    }
}

// Stand-in for the Unity engine's ScriptableObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, true); }

        /// <summary>Creates the object; with messages, Awake and OnEnable run as for a new instance.</summary>
        internal static ScriptableObject CreateInstance(Type type, bool messages)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            if (messages)
            {
                EngineLoop.SendMessageTo(so, "Awake");
                EngineLoop.SendMessageTo(so, "OnEnable");
            }
            return so;
        }
    }
}

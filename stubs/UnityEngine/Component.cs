// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (messages, coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject _gameObject;
        internal bool _awoken;
        internal bool _started;

        internal void Attach(GameObject go) { _gameObject = go; }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        /// <summary>
        /// A tag missing from the tag manager just gives false in this stub; Unity logs an error
        /// for it.
        /// </summary>
        public bool CompareTag(string tag) { return _gameObject.tag == tag; }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }

        internal virtual bool isEnabledForMessages { get { return true; } }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            if (_gameObject != null && _gameObject.activeInHierarchy && isEnabledForMessages && _awoken) EngineLoop.SendMessageTo(this, "OnDisable");
            if (_awoken) EngineLoop.SendMessageTo(this, "OnDestroy");
            _destroyed = true;
            EngineLoop.StopCoroutines(this);
            _gameObject?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!_destroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) EngineLoop.Activated(this);
                    else if (_awoken) EngineLoop.SendMessageTo(this, "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
        internal override bool isEnabledForMessages { get { return _enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = EngineLoop.InvokeMethod(this, methodName, value) as IEnumerator;
            // A method that is missing or returns no IEnumerator gives null here without a
            // message; Unity logs that the coroutine couldn't be started.
            return routine == null ? null : StartCoroutine(routine);
        }
        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutine(this, methodName); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }
}

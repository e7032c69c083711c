// Stands in for FullInspector (Unity Asset Store inspector/serialization library): its base classes and serializer marker.
using System;
using UnityEngine;

namespace FullInspector
{
    // Serializer marker named in the generic bases; nothing reads it back.
    public class FullSerializerSerializer { }

    public class BaseBehavior<TSerializer> : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class BaseBehavior : BaseBehavior<FullSerializerSerializer> { }

    public class BaseScriptableObject<TSerializer> : ScriptableObject { }

    [Serializable]
    public class BaseObject { }
}

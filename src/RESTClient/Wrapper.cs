using System;
using UnityEngine;

namespace RESTClient
{
    /// <summary>
    /// Used to wrap an array to process it within Unity.
    /// </summary>
    /// NOTE: It is a workaround! This class allow Unity to parse a JSON array for Unity types (Vector3, Quaternion ...).
    /// NOTE: Without this class, it is not possible to use JsonUtility for arrays.
    [Serializable]
    class Wrapper<T>
    {
        // The name of the array is imposed by Unity to have relevance with fields.
        public T[] array;
    }

}

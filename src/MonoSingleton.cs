using UnityEngine;

/// <summary>
/// The base of a behaviour that a scene has one of.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
}

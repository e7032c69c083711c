using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that wait, then call back; run them with StartCoroutine.
/// </summary>
public static class MgCoroutineHelper
{
    public static IEnumerator WaitThenCallback(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    /// <summary>
    /// Waits the given number of frames, not seconds.
    /// </summary>
    public static IEnumerator WaitThenCallback(int frames, Action callback)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        callback();
    }

    public static IEnumerator WaitEndOfFrameThenCallback(Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }
}

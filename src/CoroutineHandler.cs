/*
 * Builds coroutines that run a callback after a number of frames or an amount of time, or every
 * frame for a time. It can also unload unused assets and then call back. The caller must pass each
 * IEnumerator to StartCoroutine. The overloads that take a WaitController read its flags on every
 * frame, so a running wait can be paused or dropped from outside.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CoroutineHandler
{
	/// <summary>
	/// Shared between the caller and a running wait. Setting pause freezes the countdown without
	/// ending it, and setting cancel ends the wait without running its callback.
	/// </summary>
	public class WaitController
	{
		public bool cancel;

		public bool pause;
	}

	/// <summary>
	/// Cancel is checked after the countdown step. A wait cancelled on the frame it would reach
	/// zero still ends silently. A count of 0 or less runs the callback at once.
	/// </summary>
	public static IEnumerator WaitForANumberOfFrames(int numberOfFrames, Action thingToDo, WaitController controller)
	{
		while (numberOfFrames > 0)
		{
			if (!controller.pause)
			{
				numberOfFrames--;
			}
			if (controller.cancel)
			{
				yield break;
			}
			yield return null;
		}
		thingToDo();
	}

	public static IEnumerator WaitForANumberOfFrames(int numberOfFrames, Action thingToDo)
	{
		while (numberOfFrames > 0)
		{
			numberOfFrames--;
			yield return null;
		}
		thingToDo();
	}

	/// <summary>
	/// The callback runs on the first frame after the summed deltaTime reaches timeToWait, so it
	/// can fire up to one frame late.
	/// </summary>
	public static IEnumerator WaitForAPeriodOfTime(float timeToWait, Action thingToDo, WaitController controller)
	{
		while (timeToWait > 0f)
		{
			if (!controller.pause)
			{
				timeToWait -= Time.deltaTime;
			}
			if (controller.cancel)
			{
				yield break;
			}
			yield return null;
		}
		thingToDo();
	}

	public static IEnumerator WaitForAPeriodOfTime(float timeToWait, Action thingToDo)
	{
		while (timeToWait > 0f)
		{
			timeToWait -= Time.deltaTime;
			yield return null;
		}
		thingToDo();
	}

	public static IEnumerator WaitForTheEndOfFrame(Action thingToDo)
	{
		yield return new WaitForEndOfFrame();
		thingToDo();
	}

	/// <summary>
	/// Each step subtracts fixedDeltaTime but yields only a single frame. With timeToWait 1 and
	/// fixedDeltaTime 0.02, thingToDoWhile runs 50 unpaused frames whatever the frame rate.
	/// </summary>
	public static IEnumerator DoSmthEveryFixedFrame(float timeToWait, Action thingToDoWhile, Action thingToDoAfter, CoroutineHandler.WaitController controller)
	{
		while (timeToWait > 0f)
		{
			if (!controller.pause)
			{
				timeToWait -= Time.fixedDeltaTime;
				thingToDoWhile();
			}
			if (controller.cancel)
			{
				yield break;
			}
			yield return null;
		}
		thingToDoAfter();
	}

	public static IEnumerator DoSmthEveryFrame(float timeToWait, Action thingToDoWhile)
	{
		while (timeToWait > 0f)
		{
			timeToWait -= Time.deltaTime;
			thingToDoWhile();
			yield return null;
		}
	}

	public static IEnumerator DoSmthEveryFrame(float timeToWait, Action thingToDoWhile, Action thingToDoAfter)
	{
		while (timeToWait > 0f)
		{
			timeToWait -= Time.deltaTime;
			thingToDoWhile();
			yield return null;
		}
		thingToDoAfter();
	}

	/// <summary>
	/// Polls isDone once per frame, so the callback runs on the first frame after unloading
	/// completes.
	/// </summary>
	public static IEnumerator UnusedAssetsUnloader(Action thingToDoAfter)
	{
		AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
		while (!unloadOperation.isDone)
		{
			yield return null;
		}
		thingToDoAfter();
	}

	/// <summary>
	/// Counts down the frames first, then unloads and polls the same way as the overload above.
	/// </summary>
	public static IEnumerator UnusedAssetsUnloader(int numberOfFrames, Action thingToDoAfter)
	{
		while (numberOfFrames > 0)
		{
			numberOfFrames--;
			yield return null;
		}
		AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
		while (!unloadOperation.isDone)
		{
			yield return null;
		}
		thingToDoAfter();
	}
}

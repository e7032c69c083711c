/*
 * On Android, calls a Java scanMedia method with the file path every 500 ms until it returns true.
 * This blocks the calling thread for the whole time.
 */
using System.Threading;
using UnityEngine;

public static class ScreenshotManagerEx
{
	public static void SaveExisting_ThreadSleep(string filePath)
	{
		bool scanned = false;
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.ryanwebb.androidscreenshot.MainActivity");
			while (!scanned)
			{
				scanned = androidJavaClass.CallStatic<bool>("scanMedia", new object[]
				{
					filePath
				});
				Thread.Sleep(500);
			}
			androidJavaClass.Dispose();
		}
	}
}

/*
 * Holds one push notification's data in static fields: store identifiers for the free and paid
 * builds, the texts and a banner image; appID and paidAppID are aliases of the bundle ids.
 */
using UnityEngine;

namespace ZalteRex.Services.Push
{
	public static class PushNotificationState
	{
		public static string                    bundleID = string.Empty;
		public static string                    paidBundleID = string.Empty;
		public static string                    appleID = string.Empty;
		public static string                    paidAppleID = string.Empty;
		public static string                    body = string.Empty;
		public static string                    title = string.Empty;
		public static string                    subtitle = string.Empty;
		public static Texture2D                 banner = Texture2D.blackTexture;

		public static string                    appID                   => bundleID;
		public static string                    paidAppID               => paidBundleID;

		/// <summary>
		/// Resets every field to its initial value, the banner back to Texture2D.blackTexture
		/// rather than null.
		/// </summary>
		public static void ClearData()
		{
			bundleID = string.Empty;
			paidBundleID = string.Empty;
			appleID = string.Empty;
			paidAppleID = string.Empty;
			body = string.Empty;
			title = string.Empty;
			subtitle = string.Empty;
			banner = Texture2D.blackTexture;
		}
	}
}

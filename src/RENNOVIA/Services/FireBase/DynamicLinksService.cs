/*
 * Init has an empty body, isInited is settable only inside this class, and CreateAppStoreLink
 * returns an empty string for any input.
 */
using RENNOVIA.Services.DynamicLinks;
using UnityEngine;

namespace RENNOVIA.Services.FireBase
{
	public static class DynamicLinksService
	{
		private static AppSettings appSettings;

		public static bool isInited
		{
			get;
			private set;
		}

		public static void Init()
		{
		}

		public static string CreateAppStoreLink(string app_id, MageAppReferalsSource referalsSource)
		{
			return string.Empty;
		}
	}
}

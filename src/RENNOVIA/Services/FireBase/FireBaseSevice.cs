/*
 * Static service whose Init has an empty body; isInited is privately settable.
 */
using UnityEngine;

namespace RENNOVIA.Services.FireBase
{
	public static class FireBaseSevice
	{
		public static bool isInited
		{
			get;
			private set;
		}

		public static void Init()
		{
		}
	}
}

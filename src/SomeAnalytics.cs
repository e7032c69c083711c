/*
 * Sends a load-menu analytics event containing the action name and the time, and adds the
 * percentage only for skip. The event key is built from "gp" and "loadMenu" and passed through
 * SetStore.
 */
using System.Collections.Generic;
using UnityEngine;

public class SomeAnalytics : MonoBehaviour
{
	public enum LoadMenuAction
	{
		skip,
		complete
	}

	public static void SendLoadMenu(LoadMenuAction action, float time, int percentage)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>
		{
			{ "action", action.ToString() },
			{ "time", time }
		};
		if (action == LoadMenuAction.skip)
		{
			dictionary.Add("percentage", percentage);
		}
		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(AnalyticsKey.Create(new AppAnalyticsKey("gp", "loadMenu").SetStore()), dictionary);
	}
}

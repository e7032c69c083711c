/*
 * Close button for the push banner screen, paired with a MagePushOpenButton whose inProcess flag
 * it shares. Touching it logs a banner_close analytics event, blocks both buttons and loads scene
 * 0. The Escape key triggers the same touch while neither button is busy.
 */
using ZalteRex.Services.Push;
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class MagePushCloseButton : ButtonWidget
{
	[FullInspector.InspectorCategory("Action")]
	public MagePushOpenButton openButton;

	protected override bool DoBreakTouch()
	{
		return this.openButton == null || this.openButton.inProcess;
	}

	protected override void DoTouch()
	{
		if (this.openButton == null)
		{
			return;
		}
		// Reports the paid app ID when that app is installed, otherwise the regular one.
		string appId = (!MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID)) ? PushNotificationState.appID : PushNotificationState.paidAppID;
		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(OneSignalPushController.eventPushName, new Dictionary<string, object>
		{
			{
				"bundleID",
				appId
			},
			{
				"state",
				"banner_close"
			}
		});
		this.openButton.inProcess = true;
		GlobalSingletonBehaviour<AppState>.instance.LoadScene(0);
	}

	private void Update()
	{
		if (this.openButton == null)
		{
			return;
		}
		if (this.openButton.inProcess)
		{
			return;
		}
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Input.ResetInputAxes();
			base.Touch();
		}
	}
}

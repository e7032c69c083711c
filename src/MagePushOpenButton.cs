/*
 * Open button for the push banner screen; its inProcess flag blocks repeated touches and is also
 * read by MagePushCloseButton.
 */
using ZalteRex.Services.Push;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class MagePushOpenButton : ButtonWidget
{
	public bool inProcess;

	private void OpenBanner()
	{
		// Uses the paid app ID when that app is installed, else the regular one; logs banner_open,
		// opens that app's store page and returns to scene 0.
		string appId = (!MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID)) ? PushNotificationState.appID : PushNotificationState.paidAppID;
		Dictionary<string, object> data = new Dictionary<string, object>
		{
			{
				"bundleID",
				appId
			},
			{
				"state",
				"banner_open"
			}
		};
		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(OneSignalPushController.eventPushName, data);
		MgCommonUtils.GetAppInStore(appId, MageAppReferalsSource.Push);
		GlobalSingletonBehaviour<AppState>.instance.LoadScene(0);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		this.inProcess = false;
		GlobalSingletonBehaviour<AppState>.instance.ResetState();
	}

	protected override bool DoBreakTouch()
	{
		return this.inProcess;
	}

	protected override void DoTouch()
	{
		// Set before the parental gate opens so further touches are ignored; both failure
		// callbacks clear it, and success opens the banner.
		this.inProcess = true;
		if (base.widgetSettings.parentalGate)
		{
			GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(delegate
			{
				this.OpenBanner();
			}, delegate
			{
				this.inProcess = false;
			}, delegate
			{
				this.inProcess = false;
			});
		}
		else
		{
			this.OpenBanner();
		}
	}

	/// <summary>
	/// Clears the stored push banner data and resets AppState when this button is destroyed.
	/// </summary>
	protected override void DoDestroy()
	{
		PushNotificationState.ClearData();
		GlobalSingletonBehaviour<AppState>.instance.ResetState();
		base.DoDestroy();
	}
}

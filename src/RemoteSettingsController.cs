/*
 * Copies remote settings into PlayerPrefs once at startup, then starts loading cross-promotion.
 * When offline, Awake marks itself ready at once; otherwise it subscribes to the remote-settings
 * Updated event with a one-second limit. Start waits frame by frame until the event arrives or the
 * limit passes. HandleRemoteUpdate then reads each value, falls back to its default, and saves it.
 */
using UnityEngine;
using System.Collections;

public class RemoteSettingsController : MonoBehaviour
{
	private string _crossPosition;
	private int _promoNum;
	private bool _isStart = false;

	private bool _initialized;
	private bool _subscribedToRemoteSettingsUpdate = false;
	private float _initializationTimeLimit;

	private void HandleRemoteUpdate()
	{
		Debug.Log("HandleRemoteUpdate");
		PlayerPrefs.SetInt("RateType", UnityEngine.RemoteSettings.GetInt("RateType", 0));
		PlayerPrefs.SetInt("ViewRate", UnityEngine.RemoteSettings.GetInt("ViewRate", 4));
		// Once FirstRate is stored as 0, later remote values no longer overwrite it.
		if(PlayerPrefs.GetInt("FirstRate", 2) != 0)
			PlayerPrefs.SetInt("FirstRate", UnityEngine.RemoteSettings.GetInt("FirstRate", 2));
		
		_crossPosition = UnityEngine.RemoteSettings.GetString("PromoPosition", "0,0");
		PlayerPrefs.SetString("PromoPosition", _crossPosition);
		
		_promoNum = UnityEngine.RemoteSettings.GetInt("CountCrossPromo", 2);
		PlayerPrefs.SetInt("CountCrossPromo", _promoNum);
		
		PlayerPrefs.SetInt("TimeBetweenChangeCrossPromo", UnityEngine.RemoteSettings.GetInt("TimeBetweenChangeCrossPromo", 10));
		
		PlayerPrefs.SetInt(RemoteSettingsWrapper.GetPlatformDependantKey("isScreenshoteer"), UnityEngine.RemoteSettings.GetInt(RemoteSettingsWrapper.GetPlatformDependantKey("isScreenshoteer"), 1));
		
		// _isStart limits promo loading to a single time per component.
		if(!_isStart)
			StartPromo();
		
		
	}
	
	private void StartPromo()
	{
		Debug.Log("StartPromo");

		_isStart = true;

		GlobalSingletonBehaviour<RENNOVIA.Services.CrossPromotion.CrossManager>.instance.SetNumberOfPromosForLanguage(MageAppUILang.none, _promoNum);

		GlobalSingletonBehaviour<RENNOVIA.Services.CrossPromotion.CrossManager>.instance.LoadPromoForCurrentLanguage();
	}
	
	private void OnRemoteSettingsUpdated()
	{
		// Updates arriving in the first two frames are ignored, and the handler stays subscribed,
		// waiting for a later update or the time limit.
		if (Time.frameCount < 2)
 			return;
 
		UnityEngine.RemoteSettings.Updated -= OnRemoteSettingsUpdated;
		_subscribedToRemoteSettingsUpdate = false;
		_initialized = true;
	}

	private void Awake()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			_initialized = true;
		}
		else
		{
			_initializationTimeLimit = Time.time + 1f;
			_subscribedToRemoteSettingsUpdate = true;
			UnityEngine.RemoteSettings.Updated += OnRemoteSettingsUpdated;
		}
	}
	
	private IEnumerator Start()
	{
		// древняя проблема с локализацией
		if (AppSettings.instance.ui.isMultiLang)
		{
			GlobalSingletonBehaviour<UA_LangSwitchesCounter>.Run(false);
		}

		while (!_initialized && Time.time < _initializationTimeLimit)
		{
			yield return new WaitForEndOfFrame();
		}

		HandleRemoteUpdate();
	}

	private void OnDestroy()
	{
		// Unsubscribes only when the update handler never ran to remove itself.
		if (_subscribedToRemoteSettingsUpdate)
		{
			UnityEngine.RemoteSettings.Updated -= OnRemoteSettingsUpdated;
		}
	}

}

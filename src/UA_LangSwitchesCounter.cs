/*
 * Reports language-switch analytics when several UI languages are enabled. Each MenuLangChanged
 * message reports how long the language just left was active, starts a return timer for it, and
 * reports the time taken to come back to a language that already has a return timer. The same
 * message also raises the switch counts kept in PlayerPrefs. On the next Start the stored counts
 * are sent as events and reset to zero. Durations are reported as minute ranges.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class UA_LangSwitchesCounter : GlobalSingletonBehaviour<UA_LangSwitchesCounter>
{
	/// <summary>
	/// Starts at 0 on each run, so the value saved under "LangSwitches" is this session's switch
	/// count.
	/// </summary>
	private int _switchesCounter;

	private float _timer;

	private MageAppUILang _timerLang;

	/// <summary>
	/// Maps each language to the realtime at which it was left; created only in multi-language
	/// mode.
	/// </summary>
	private Dictionary<MageAppUILang, float> _returnTimers;

	private const string _PLAYER_PREFS_KEY = "LangSwitches";

	private string SecondsToMinutes(float seconds)
	{
		// For example, 150 s gives 2, which reports "2-3 minutes"; 400 s gives 6, which reports
		// "5-7 minutes".
		int minutes = Mathf.FloorToInt(seconds / 60f);
		if (minutes <= 4)
		{
			return minutes + "-" + (minutes + 1) + " minutes";
		}
		if (minutes <= 6)
		{
			return "5-7 minutes";
		}
		if (minutes <= 9)
		{
			return "7-10 minutes";
		}
		if (minutes <= 14)
		{
			return "10-15 minutes";
		}
		if (minutes <= 19)
		{
			return "15-20 minutes";
		}
		return "20+ minutes";
	}

	private void SendEvent(string eventSuffix, MageAppUILang lang, float seconds)
	{
		string eventValue = SecondsToMinutes(seconds);
		SendEvent(eventSuffix, lang, eventValue);
	}

	private void SendEvent(string eventSuffix, MageAppUILang lang, string eventValue)
	{
		if (!string.IsNullOrEmpty(eventValue))
		{
			// Languages are grouped by enum value: below 10 they report "en-zh", otherwise "ko+",
			// as in "rennovia.cp.activeLangTimer.ko+".
			string langGroup = (((int)lang < 10) ? "en-zh" : "ko+");
			string eventName = "rennovia.cp." + eventSuffix + "." + langGroup;
			Analytics.CustomEvent(eventName, new Dictionary<string, object>
			{
				{ lang.ToString(), eventValue }
			});
		}
	}

	private void SendLangTimerEvent(MageAppUILang lang, float seconds)
	{
		SendEvent("activeLangTimer", lang, seconds);
	}

	private void SendLangReturnTimerEvent(MageAppUILang lang, float seconds)
	{
		SendEvent("returnToLangTimer", lang, seconds);
	}

	private void OnLangChangedMsg()
	{
		// AppState already holds the new language here, while _timerLang still holds the language
		// being left.
		if (_returnTimers.ContainsKey(GlobalSingletonBehaviour<AppState>.instance.currentLang))
		{
			SendLangReturnTimerEvent(GlobalSingletonBehaviour<AppState>.instance.currentLang, Time.realtimeSinceStartup - _returnTimers[GlobalSingletonBehaviour<AppState>.instance.currentLang]);
			_returnTimers.Remove(GlobalSingletonBehaviour<AppState>.instance.currentLang);
		}
		if (!_returnTimers.ContainsKey(_timerLang))
		{
			_returnTimers.Add(_timerLang, Time.realtimeSinceStartup);
		}
		else
		{
			_returnTimers[_timerLang] = Time.realtimeSinceStartup;
		}
		// Must run before _timer is reset, because it measures the time spent in the language
		// being left.
		SendLangTimerEvent(_timerLang, Time.realtimeSinceStartup - _timer);
		_timer = Time.realtimeSinceStartup;
		_timerLang = GlobalSingletonBehaviour<AppState>.instance.currentLang;
		_switchesCounter++;
		PlayerPrefs.SetInt(_PLAYER_PREFS_KEY, _switchesCounter);
		string key = "LangSwitches_" + GlobalSingletonBehaviour<AppState>.instance.currentLangStr;
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
		PlayerPrefs.Save();
	}

	protected override void DoAwake()
	{
		if (AppSettings.instance.ui.isMultiLang)
		{
			_returnTimers = new Dictionary<MageAppUILang, float>();
			_timer = Time.realtimeSinceStartup;
			_timerLang = GlobalSingletonBehaviour<AppState>.instance.currentLang;
			Messenger.AddListener(SendLangChangedEvent.langChangedMsg, OnLangChangedMsg);
		}
	}

	private void Start()
	{
		if (!AppSettings.instance.ui.isMultiLang)
		{
			return;
		}
		// -1 means the key was never written; once written it is reset to 0, so later launches
		// report "0" switches.
		int switches = PlayerPrefs.GetInt(_PLAYER_PREFS_KEY, -1);
		if (switches != -1)
		{
			Analytics.CustomEvent("rennovia.cp.langSwitches", new Dictionary<string, object>
			{
				{
					"switches",
					switches.ToString()
				}
			});
			PlayerPrefs.SetInt(_PLAYER_PREFS_KEY, 0);
		}
		foreach (KeyValuePair<MageAppUILang, bool> item in AppSettings.instance.ui.supportedLang)
		{
			if (item.Value)
			{
				string key = "LangSwitches_" + item.Key;
				int count = PlayerPrefs.GetInt(key, 0);
				if (count != 0)
				{
					SendEvent("activeLangCount", item.Key, count.ToString());
					PlayerPrefs.SetInt(key, 0);
				}
			}
		}
		PlayerPrefs.Save();
	}

	protected override void DoDestroy()
	{
		// With AppSettings missing, removal is still attempted, guarded by the event-table check.
		if ((AppSettings.instance == null || AppSettings.instance.ui.isMultiLang) && Messenger.eventTable.ContainsKey(SendLangChangedEvent.langChangedMsg))
		{
			Messenger.RemoveListener(SendLangChangedEvent.langChangedMsg, OnLangChangedMsg);
		}
	}
}

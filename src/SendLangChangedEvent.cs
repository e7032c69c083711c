/*
 * Records the UI language at Start and, when destroyed, broadcasts langChangedMsg if the language
 * has changed and the message is registered.
 */
using UnityEngine;

public class SendLangChangedEvent : MonoBehaviour
{
	public static string langChangedMsg = "MenuLangChanged";

	private MageAppUILang _startLanguage;

	private void Start()
	{
		_startLanguage = GlobalSingletonBehaviour<AppState>.instance.currentLang;
	}

	private void OnDestroy()
	{
		if (_startLanguage != GlobalSingletonBehaviour<AppState>.instance.currentLang && Messenger.eventTable.ContainsKey(langChangedMsg))
		{
			Messenger.Broadcast(langChangedMsg);
		}
	}
}

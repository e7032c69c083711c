/*
 * Shows the one child object that matches the UI language and hides the others. The object is set
 * from AppState on Awake, then again on each LangUI message, and the listener is removed on
 * destroy.
 */
using UnityEngine;
public class Select_Lang_GObj : MonoBehaviour {
	
	public GameObject ruGO;
	public GameObject enGO;
	public GameObject chGO;
	
	void Awake () {

		

		OnChangeLangUI (GlobalSingletonBehaviour<AppState>.instance.currentLang);
		Messenger.AddListener<MageAppUILang>("MageAppUIViewEvent.LangUI", OnChangeLangUI);
	}
	
	void OnChangeLangUI (MageAppUILang lang) {

		bool enableRu = lang == MageAppUILang.ru;
		bool enableEn = lang == MageAppUILang.en;
		bool enableCh = lang == MageAppUILang.zh;

		// All three objects are hidden first, so a language other than ru, en or zh leaves none of
		// them shown.
		ruGO.SetActive (false);	
		enGO.SetActive (false);
		chGO.SetActive (false);
		
		
		if (enableRu) {
			ruGO.SetActive (true);	
		}
		
		
		if (enableEn) {
			enGO.SetActive (true);
		}
		
		if (enableCh) {
			chGO.SetActive (true);
		}
	}
	
	void OnDestroy () {
		if (Messenger.eventTable.ContainsKey ("MageAppUIViewEvent.LangUI")) {
			Messenger.RemoveListener<MageAppUILang>("MageAppUIViewEvent.LangUI", OnChangeLangUI);
		}
	}
}

/*
 * Shows an info UI view. A touch, behind an optional parental gate, calls OnAction. OnAction fades
 * the screen out and waits the fade-out time plus 0.25. It then either instantiates a
 * language-specific prefab from Resources or broadcasts "mg_cpCreateUIView" for another listener
 * to build the view, and fades back in. DoStart defaults the parent to AppState's uiContainer.
 * Touches are refused while a UI view is shown or widgets are locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using Mage.Effects;


[DisallowMultipleComponent]
public class InfoButton : ButtonWidget
{
    [Serializable]
    public class InfoButtonSettings : BaseObject
    {
        [InspectorOrder(1)]
        public bool customInfoUIView = true;
        
        [InspectorOrder(2)]
        [InspectorComment(CommentType.Info, "Необходимо сбрасывать значение флага infoUIViewMode при закрытии infoUIView, например скриптом CloseUIView")]
        [InspectorShowIf("customInfoUIView")]
        public MageAppUIViewMode infoUIViewMode = MageAppUIViewMode.InfoView;
        
        [InspectorOrder(3)]
        [ShowInInspector]
        [InspectorShowIf("customInfoUIView")]
        public Dictionary<MageAppUILang, string> UriPrefabs
        {
            set {_uriPrefabs = value;}
            
            get
            {
                // A null or empty map is replaced with en and ru entries, so the getter never
                // returns an empty dictionary.
                if(_uriPrefabs == null || _uriPrefabs.Count < 1)
                    _uriPrefabs = new Dictionary<MageAppUILang, string>()
                    {
                        {MageAppUILang.en, "UI/InfoUIViewControl"},
                        {MageAppUILang.ru, "UI/InfoUIViewControl"},
                    };
                return _uriPrefabs;
            }
        }
        
        [SerializeField]
        [InspectorOrder(5.5)]
        [InspectorHidePrimary]
        private Dictionary<MageAppUILang, string> _uriPrefabs;
        
        [InspectorOrder(4)]
        public GameObject parentUIView;
        
        [InspectorOrder(5.1)]
        public float fadingOutTime = 0.5f;
        
        [InspectorOrder(5.2)]
        public float fadingInTime = 0.5f;
    }

    
    [InspectorHeader("Настройки InfoView")]
    [InspectorMargin(18)]
    [InspectorCategory("Action")]
    public InfoButtonSettings infoSettings;

    
    private bool CreateUIView(GameObject  parentUIView)
    {
        Dictionary<MageAppUILang, string> uris = infoSettings.UriPrefabs;
        // The prefab path is keyed by the current language, with the configured default language
        // passed as the fallback key.
        string uri = uris.SafeGetByDefKey(GlobalSingletonBehaviour<AppState>.instance.currentLang, AppSettings.instance.ui.defaultLang);
        // Portrait screens load a variant path with "_P" appended, for example
        // "UI/InfoUIViewControl_P".
        if(Screen.width < Screen.height)
        {
            uri += "_P";
        }
        
        GameObject prefabUIView = Resources.Load(uri) as GameObject;
        // When the prefab is missing, no view is built and no mode flag is set; OnAction ignores
        // the result and still fades back in.
        if (prefabUIView == null) return false;
        
        GameObject uiView = GameObject.Instantiate(prefabUIView);
        // Adds the mode bit with OR; it stays set until something clears it, as the inspector note
        // on infoUIViewMode says.
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= infoSettings.infoUIViewMode;
        uiView.name = prefabUIView.name;
        
        if(parentUIView)
        {
            // After reparenting, the local position and scale are copied from the prefab, so the
            // view keeps the prefab's layout relative to its new parent.
            uiView.transform.parent = parentUIView.transform;
            uiView.transform.localPosition = prefabUIView.transform.localPosition;
            uiView.transform.localScale = prefabUIView.transform.localScale;
        }
        return true;

    }

    
    protected void OnAction()
    {
        MgScreenFaderController.Run(MageAppFadingMode.OutContinued, infoSettings.fadingOutTime);
        // The 0.25 margin on top of the fade-out time lets the view appear only after the screen
        // is fully faded out.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(infoSettings.fadingOutTime + 0.25f, () => 
        {
            if(infoSettings.customInfoUIView)
                CreateUIView(infoSettings.parentUIView);
            else
            {
                // Broadcasts only when some listener has registered for the event.
                if(Messenger.eventTable.ContainsKey("mg_cpCreateUIView"))
                    Messenger.Broadcast<GameObject>("mg_cpCreateUIView", infoSettings.parentUIView);
            }
         
            MgScreenFaderController.Run(MageAppFadingMode.In, infoSettings.fadingInTime);
        }));
    }
    
    
    protected override void DoStart()
    {
        if(infoSettings.parentUIView == null)
        {
            GameObject canvasObject = GlobalSingletonBehaviour<AppState>.instance.uiContainer;
            if(canvasObject)
                infoSettings.parentUIView = canvasObject;
        }
    }
    
    
    protected override bool DoBreakTouch()
    {
        return !widgetSettings.canExecute ||
            GlobalSingletonBehaviour<AppState>.instance.isShowUIView ||
            GlobalSingletonBehaviour<AppState>.instance.lockWidgets; 
    }
    
    
    protected override void DoTouch()
    {
        // The gate's second callback does nothing, so a refused gate leaves the screen as it was.
        if (widgetSettings.parentalGate)
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                (p) => OnAction(),
                (r) => {});
        else OnAction();
    }
}

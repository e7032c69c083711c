/*
 * A button widget opens the app named by appKey through the shared AppsIdentifiersContoller and
 * shows one of two child objects, depending on whether that app is installed. DoAwake caches the
 * controller and, if addListenerRefreshAppLink is set, subscribes to the "mg_adChangeStateAppLink"
 * message. DoStart and DoTouch both re-read the install state through the appIsInstalled setter
 * and send a "show" or "touch" analytics event. On touch, the app opens at once, or only after a
 * parental gate view when widgetSettings.parentalGate is still set.
 */
using UnityEngine;
using RENNOVIA.Services.DynamicLinks;

public class OpenAppLinkButton : ButtonWidget {
    
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorMargin(16)]
    public string appKey;

    [FullInspector.InspectorTooltip("Используется для формирования статистики программ продвижения. Значение по умолчанию - other.")]
    [FullInspector.InspectorCategory("Action")]
    public MageAppReferalsSource referalsSource = MageAppReferalsSource.Other;

    [FullInspector.InspectorTooltip("Имя события аналитики, отправляемого с данными по кнопке. Значение по умолчанию - rennovia.<store>.cp.appLinkButton")]
    [FullInspector.InspectorCategory("Action")]
    public string uaEvent;
    
    [FullInspector.InspectorTooltip("Этот GameObject включится, если приложение установлено на устройстве")]
    [FullInspector.InspectorCategory("Action")]
    public GameObject localAppLink;

    [FullInspector.InspectorTooltip("Этот GameObject включится, если приложение не установлено на устройстве")]
    [FullInspector.InspectorCategory("Action")]
    public GameObject storeAppLink;

    [FullInspector.InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorMargin(16)]
    public bool ignoreLockWidget = false;

    [FullInspector.InspectorCategory("Action")]
    public bool addListenerRefreshAppLink = true;

    private AppsIdentifiersContoller _appsIdentifiersController = null;
    private bool _appIsInstalled = false;
    /// <summary>
    /// Setter-only property: each assignment shows localAppLink and hides storeAppLink, or the
    /// reverse. It clears widgetSettings.parentalGate for an installed app or on TV, and never sets
    /// the gate back to true.
    /// </summary>
    protected bool appIsInstalled
    {
        set
        {
            _appIsInstalled = value;
            if(localAppLink != null)
            {
                localAppLink.SetActive(_appIsInstalled);
            }
            if(storeAppLink != null)
            {
                storeAppLink.SetActive(!_appIsInstalled);
            }
            if(_appIsInstalled)
            {
                widgetSettings.parentalGate = false;
            }
            else if(SysUtilsProxy.isTV)
            {
                // на TV сломался вход в браузер из-за Яндекс лончера. AX-128. Пока удалим parental gate для неустановленных приложений на TV
                widgetSettings.parentalGate = false;
            }
        }
    }
    /// <summary>
    /// Ignores messages for other app keys, so many buttons can share one broadcast.
    /// </summary>
    private void OnRefreshAppLink(string a_appKey, bool isInstalled)
    {
        if(appKey == a_appKey)
        {
            appIsInstalled = isInstalled;
        }
    }

    /// <summary>
    /// Uses CPAnalytics.defaultAppLinkEvent when uaEvent is null or empty.
    /// </summary>
    private string _uaEventType
    {
        get
        {
            return string.IsNullOrEmpty(uaEvent) == false ? uaEvent : RENNOVIA.Services.CrossPromotion.CPAnalytics.defaultAppLinkEvent;
        }
    }

    protected override void DoAwake () {
        _appsIdentifiersController = GlobalSingletonBehaviour<AppsIdentifiersContoller>.instance;
        if(addListenerRefreshAppLink)
        {
            Messenger.AddListener<string, bool>("mg_adChangeStateAppLink", new Callback<string, bool>(OnRefreshAppLink));
        }
    }

    protected override void DoStart () {
        // DoAwake has already run, so the controller is set here.
        appIsInstalled = _appsIdentifiersController.IsInstalled(appKey, true);
         _appsIdentifiersController.SendAnalytics(_uaEventType, "show", appKey, appKey);
    }
    /// <summary>
    /// Returning true cancels the touch: widgets are locked and ignoreLockWidget is false, or the
    /// widget settings forbid execution.
    /// </summary>
    protected override bool DoBreakTouch () {
        if(!ignoreLockWidget && AppState.instance.lockWidgets)
        {
            return true;
        }
        if(!widgetSettings.canExecute)
        {
            return true;
        }
        return false;
    }
    protected override void DoTouch () {
        // Re-reading the state before the gate check means an app installed since start skips the
        // parental gate.
        appIsInstalled = _appsIdentifiersController.IsInstalled(appKey, true);
        _appsIdentifiersController.SendAnalytics(_uaEventType, "touch", appKey, appKey);
        if(widgetSettings.parentalGate)
        {
            AppState.instance.parentalGateSvc.CreateUIView(p => {_appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);});
        }
        else
        {
            _appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);
        }
    }
    
    protected override void DoDestroy ()
    {
        // A new delegate over the same method and target compares equal to the one added, so this
        // removes the earlier subscription.
        if(addListenerRefreshAppLink && Messenger.eventTable.ContainsKey("mg_adChangeStateAppLink"))
        {
            Messenger.RemoveListener<string, bool>("mg_adChangeStateAppLink", new Callback<string, bool>(OnRefreshAppLink));
        }
    }
}

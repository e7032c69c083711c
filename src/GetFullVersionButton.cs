/*
 * Button that opens the store page of the full app version, optionally behind a parental gate.
 * DoBreakTouch decides whether a touch is handled at all, and it may open the already installed
 * full version instead. DoTouch logs analytics, then either opens the URI at once or passes that
 * step to the parental gate service as its success callback. Either way, opening the URI is
 * followed by an mg_gfvCloseUIView broadcast.
 */
using System.Collections.Generic;
using UnityEngine;
using U4D;
using FullInspector;

[DisallowMultipleComponent]
public class GetFullVersionButton : ButtonWidget {
    [InspectorCategory("Action")]
    [InspectorHeader("Переход в стор на полную версию приложения")]
    [InspectorMargin(16)]
    public bool checkShowUIView;
    [InspectorCategory("Action")]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    public bool ignoreLockWidget;
    [InspectorCategory("Action")]    
    [InspectorShowIf("usingPlayMaker")]
    [InspectorTooltip("Отпралять сообщение в PM: MG_GFV_BUTTON_DO_TOUCH")]
    public bool broadcastDoTouchPMEvent;
    [InspectorCategory("Action")]
    public bool checkFullVersion = true;

    bool StartFVT() {
        AppSettings appSettings = AppSettings.instance;
        bool fullVersionInstaled = SysUtilsProxy.AppIsInstalled(appSettings.appInfo.GetFullVersionAppUrl());
        if (fullVersionInstaled) {
            Messenger.Broadcast("mg_fvtOpen");
            return true;
        }
        return false;
    }

    override protected bool DoBreakTouch() {
        AppState appState = AppState.instance;
        // A touch is blocked when the widget cannot execute, when checkShowUIView is set and a UI
        // view is shown, or when widgets are locked and ignoreLockWidget is false; lockWidgets
        // true with ignoreLockWidget true does not block.
        bool lockTouch = !widgetSettings.canExecute || (checkShowUIView && appState.isShowUIView) || (appState.lockWidgets && !ignoreLockWidget);
        if (lockTouch) {
            return true;
        }
        // With checkFullVersion set and the full app installed, StartFVT broadcasts mg_fvtOpen and
        // returns true, so the touch is swallowed and no store page opens.
        return checkFullVersion && StartFVT();
    }

    override protected void DoTouch() {
        string eventName = this.GetType().Name;
        GameObject gfvObjCaller = GFVController.instance.senderEvent;
        string gfvObjCallerName = string.Empty;
        string targetName = this.gameObject.name;
        // The sender's name is appended to the analytics event name, so for this class a sender
        // named Menu gives GetFullVersionButton-Menu.
        if (gfvObjCaller != null) {
            gfvObjCallerName = gfvObjCaller.name;
            eventName += "-" + gfvObjCallerName;
        }

        gfvObjCallerName = gfvObjCallerName.ToUnityAnalytics();
        targetName = targetName.ToUnityAnalytics();

        // HACK: START
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, new Dictionary<string, object>() {
            { "target", targetName },
            { "action", "touch" },
        }
        );
        // HACK: END
        if (widgetSettings.parentalGate) {
            // If a gate is already showing, CreateUIView returns false, the callback is never
            // attached and nothing opens. eventName and targetName are captured by the callback,
            // which runs only on success.
            AppState.instance.parentalGateSvc.CreateUIView(
                delegate(MonoBehaviour p) {
                    // HACK: START
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, new Dictionary<string, object>() {
                        { "target", targetName },
                        { "action", "open" },
                    }
                    );
                    // HACK: END
                    MgCommonUtils.OpenUriWithAudit(this, AppSettings.instance.appInfo.GetFullVersionUri());
                    Messenger.Broadcast("mg_gfvCloseUIView");
                }
            );
        } else {
            // HACK: START
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, new Dictionary<string, object>() {
                { "target", targetName },
                { "action", "open" },
            }
            );
            // HACK: END
            MgCommonUtils.OpenUriWithAudit(this, AppSettings.instance.appInfo.GetFullVersionUri());
            Messenger.Broadcast("mg_gfvCloseUIView");
        }

        // This broadcast is sent at touch time, before any parental gate has been passed.
        if (usingPlayMaker && broadcastDoTouchPMEvent) {
            // Дублируем событие {MG_GFV_BUTTON_DO_TOUCH} для PM в Global Event,
            // чтобы можно было обработать все кнопки.
            Messenger.Broadcast(MgEvents.GFVButtonDoTouch);
        }
    }
}

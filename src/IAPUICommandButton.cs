/*
 * A button for the IAP window whose `action` field chooses what a touch does. The
 * `mg_iapUICmdCanExecute` broadcast enables or disables it, and DoBreakTouch then gates each
 * touch. Most actions send `mg_iapUICommand` with the action and productName, optionally behind
 * the parental gate. PurchaseFull instead opens the full-version URL and then sends Close. A
 * PurchasePick button removes itself once its product is unlocked, and with
 * `checkIdleUnlockProduct` it rechecks on `mg_iapIdleRestored`. A Close button with `hookEsc` can
 * also fire from the Escape key.
 */
using System.Collections.Generic;
using FullInspector;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Есть два способа посылки события IAPUICommandButton
/// %Messenger.Broadcast("mg_iapCancelCreateUIView")%
/// или так как торговая точка ожидает объект торговой точки
/// %MageState.instance.Message("OnIAPUICommand", action);%
/// Закрытие IAPUI по событию "mg_iapCloseUIView"</summary> 
/// <media name="file" value="DevelopmentSources/logic/iap/IAPUICommandButton.cs" />
/// <media name="file" value="DevelopmentSources/logic/iap/IAPUIOpenScreenshot.cs" />
public class IAPUICommandButton : ButtonWidget
{
    [InspectorHeader("Параметры IAP:")]
    [InspectorCategory("IAP")]
    [InspectorOrder(0)]
    [InspectorMargin(16)]
    public IAPAction action;
    [InspectorCategory("IAP")]
    [InspectorOrder(2)]
    public string productName = "";

    [InspectorOrder(3), InspectorCategory("IAP")]
    public bool checkIdleUnlockProduct;

    [InspectorOrder(4), InspectorShowIf("isAllowHookEsc"), InspectorTooltip("Если true то обрабатывает Esc"), InspectorCategory("IAP")]
    public bool hookEsc;

    [InspectorOrder(5), InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    [InspectorMargin(16), InspectorCategory("IAP")]
    public bool ignoreLockWidgets;

    /// <summary>
    /// Caches a positive unlock result, so the store lookup stops after the first true answer.
    /// </summary>
    bool __unlockProduct;

    bool isPurchasePick { get { return action == IAPAction.PurchasePick; } }

    /// <summary>
    /// Read by InspectorShowIf, so hookEsc appears in the inspector only for Close buttons.
    /// </summary>
    bool isAllowHookEsc { get { return action == IAPAction.Close; } }

    [InspectorHidePrimary]
    [SerializeField]
    string _iosProductId;
    [InspectorHidePrimary]
    [SerializeField]
    string _googleProductId;
    [InspectorHidePrimary]
    [SerializeField]
    string _amazonProductId;


    protected void DoCheckUnlockProduct()
    {
        if (__unlockProduct)
            return;

        __unlockProduct = InAppProducts.instance.GetUnlock(productName);
        if (__unlockProduct && (gameObject != null))
        {
            // The object is deactivated at once because Destroy takes effect later, so the button
            // cannot take a touch in between.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    } // DoCheckUnlockProduct

    protected virtual void OnCommandCanExecute(List<IAPAction> actions, bool aCanExecute)
    {
        // Only lists that name this action change it; for example, {Purchase, Restore} with true
        // enables a Purchase button but leaves a Close button as it was.
        if (actions.Contains(action))
            widgetSettings.canExecute = aCanExecute;
    } // OnCommandCanExecute

    void OnIdleRestored(bool checkProductId, string a_productName, bool didSucceed, string error)
    {
        // When checkProductId is false, a restore for any product triggers the check.
        if (!didSucceed || (checkProductId && (productName != a_productName)))
            return;

        // ожидалось, так как выполняется через корутину
        if (!this.enabled || !this.gameObject.activeSelf)
            return;

        DoCheckUnlockProduct();
    }

    protected override bool DoBreakTouch()
    {
        // A true result drops the touch. With canExecute true and lockWidgets true but
        // ignoreLockWidgets false, a Purchase button is blocked while a Close button still works.
        bool toReturn = !widgetSettings.canExecute;
        if (action != IAPAction.Close)
            toReturn |= !ignoreLockWidgets && AppState.instance.lockWidgets;
        return toReturn;
    }

    protected override void DoTouch()
    {
        switch (action)
        {
            case IAPAction.Close:
                Messenger.Broadcast("mg_iapUICommand", action, string.Empty);
                break;
            // Full version goes through the app's store URL, not IAP, and then asks the window to
            // close; behind the parental gate, both steps run only in the gate's callback.
            case IAPAction.PurchaseFull:
                if (widgetSettings.parentalGate)
                {
                    AppState.instance.parentalGateSvc.CreateUIView((MonoBehaviour p) =>
                    {
                        Application.OpenURL(AppSettings.instance.appInfo.GetFullVersionUri());
                        Messenger.Broadcast("mg_iapUICommand", IAPAction.Close, string.Empty);
                    });
                }
                else
                {
                    Application.OpenURL(AppSettings.instance.appInfo.GetFullVersionUri());
                    Messenger.Broadcast("mg_iapUICommand", IAPAction.Close, string.Empty);
                }
                break;
            default:
                if (widgetSettings.parentalGate)
                    AppState.instance.parentalGateSvc.CreateUIView((MonoBehaviour p) => { Messenger.Broadcast("mg_iapUICommand", action, productName); });
                else
                    Messenger.Broadcast("mg_iapUICommand", action, productName);
                break;
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        // Buttons other than PurchasePick start disabled and wait for the view controller to
        // enable them.
        if (action == IAPAction.PurchasePick)
        {
            DoCheckUnlockProduct();
            if (checkIdleUnlockProduct)
                Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
        }
        else
            widgetSettings.canExecute = false;
        
        // Every button subscribes here, so DoDestroy removes this listener without checking the
        // action.
        Messenger.AddListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
    } // DoAwake

    protected override void DoDestroy()
    {
        if (Messenger.eventTable.ContainsKey("mg_iapUICmdCanExecute"))
            Messenger.RemoveListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);

        // Mirrors the conditions used in DoAwake, so the listener is removed only when it was
        // added.
        if (action == IAPAction.PurchasePick)
        {
            if (checkIdleUnlockProduct)
            {
                if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
                    Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
            }
        }
    } // DoDestroy

    void Update()
    {
        if ((action == IAPAction.Close) && hookEsc && Input.GetKeyUp(KeyCode.Escape) && !AppState.instance.isShowParentalGate)
        {
            // Clears input so other Escape handlers do not see this press in the same frame, even
            // when the button is disabled.
            Input.ResetInputAxes();
            if (!widgetSettings.canExecute)
                return;

            Touch();
        }
    } // Update
} // class IAPUICommandButton

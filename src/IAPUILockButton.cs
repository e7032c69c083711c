using I2.Loc;
using FullInspector;
using UnityEngine;
using SimpleJSON;
using HutongGames.PlayMaker;

/// <summary>
/// Есть два способа отправить событие в торговую точку запуска процесса IAP
///  "mg_iapInitiatePurchase" или "mg_iapInitiatePurchaseFromProvider"
///  Есть два способа обработки события в торговой точки для IAP
///  %DoOpenUIViewFromIAPUILockButton%
///  альтернативный способ
///  %OnInitiatePurchaseFromProvider%</summary> 
/// <media name="file" value="DevelopmentSources/logic/iap/IAPUILockButton.cs" />
public class IAPUILockButton : ButtonWidget
{
    /// <summary>
    /// Если true то позволяет принудительно задействовать UIContainer </summary> 
    [InspectorCategory("IAP")]
    [InspectorOrder(3)]
    public bool forceUIContainer = true;

    /// <summary>
    /// Название продукта в базовой корзине productName </summary>
    [InspectorCategory("IAP")]
    [InspectorOrder(1)]
    public string productName;

    /// <summary>
    /// Контейнер upGUI относительно которого определяются индексы прорисовки UIView, запрошенных через Messenger.Broadcast("mg_iapCreateUIView"). parentUIView </summary> 
    [InspectorOrder(2)]
    [InspectorCategory("IAP")]
    [InspectorMargin(12)]
    public GameObject parentInAppUIView;

    /// <summary>
    /// This counts frames, not seconds, in the range 0 to 900; 0 disables the delayed retry.
    /// </summary>
    [InspectorCategory("IAP")]
    [InspectorOrder(4)]
    [InspectorRange(0, 900)]
    [InspectorComment(CommentType.Info, "Повторный вызов DoUnlockProduct через asyncDelay фреймов. Если 0 то не вызывается( стандартное поведение)!")]
    public int asyncDelayRetryUnlock = 0;
    /// <summary>
    /// Функция для предотвращения отправки запросов в IAP и их обработке. 
    /// </summary>
    bool __unlockProduct;

    /// <summary>
    /// Cached in DoAwake; DoUnlockProduct relies on it and is first called after it is assigned.
    /// </summary>
    InAppProducts _products;
    AppSettings.IAPSettings _iapSettings;
    bool _iapEnable = true;
    /// <summary>
    /// The event names depend on whether IAP is enabled, which is chosen in DoAwake.
    /// </summary>
    string _beforeCreateUIView = string.Empty;
    string _cancelCreateUIView = string.Empty;

    /// <summary>
    /// dependencyDoTouch </summary>
    public bool DependencyDoTouch()
    {
        // This is the entry point for linked locks: it forwards the touch only when this button
        // would accept it itself.
        if (DoBreakTouch()) return false;

        DoTouch();
        return true;
    } // DependencyDoTouch

    /// <summary>
    /// The productRefreshed flag lets this method double as the "mg_iapUIViewAfterClose" handler;
    /// false means nothing changed, so the check is skipped.
    /// </summary>
    protected virtual void DoUnlockProduct(bool productRefreshed)
    {
        if (__unlockProduct || !productRefreshed || string.IsNullOrEmpty(productName))
            return;

        __unlockProduct = _products.GetUnlock(productName);
        if (__unlockProduct)
        {
            // The broadcast is sent before destruction so that linked locks matching this
            // gameObject can still compare the reference.
            Messenger.Broadcast("mg_iapUnlockProductComplete", productName, gameObject);
            if (gameObject != null)
            {
                gameObject.SetActive(false);
                // The 0.2 second delay keeps the object alive while listeners handle the broadcast
                // above.
                Destroy(gameObject, 0.2f);
            }
        }
    } // DoUnlockProduct

    /// <summary>
    /// Responds only to successful results for this product. PurchaseFull and Close do not unlock a
    /// store product, so they are skipped.
    /// </summary>
    void OnActionComplete(IAPAction command, string a_productName, bool didSucceed, string error)
    {
        // ожидалось, так как выполняется через корутину
        if (!this.enabled || !this.gameObject.activeSelf)
            return;

        if (!didSucceed)
            return;

        if (productName != a_productName)
            return;

        // PurchaseFull opens an external link, and Close only dismisses the window, so neither
        // changes the unlock state.
        if ((command == IAPAction.PurchaseFull) || (command == IAPAction.Close))
            return;

        // вызывает кэширование даже для любого не нашего продукта в списке локов если сверять с IAPUIAutoPurchase
        DoUnlockProduct(true);
    } // OnActionComplete

    /// <summary>
    /// When checkProductId is false, any successful idle restore triggers a recheck of this
    /// product.
    /// </summary>
    void OnIdleRestored(bool checkProductId, string a_productName, bool didSucceed, string error)
    {
        // ожидалось, так как выполняется через корутину
        if (!this.enabled || !this.gameObject.activeSelf)
            return;

        if (!didSucceed)
            return;

        if (checkProductId && (productName != a_productName))
            return;

        DoUnlockProduct(true);
    } // OnIdleRestored

    /// <summary>
    /// With IAP enabled this requests the store window; otherwise it requests the full-version
    /// window. A missing handler is only logged.
    /// </summary>
    void DoCreateUIView()
    {
        // для InApp и GetFullVersion различные отправные точки
        if (_iapEnable)
        {
            if (Messenger.eventTable.ContainsKey("mg_iapCreateUIView"))
                Messenger.Broadcast("mg_iapCreateUIView", productName, parentInAppUIView);
            else
                Debug.LogError((gameObject.name + ":IAPUILockButton: Not config InApp!").AddTime());
        }
        else
        {
            if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView"))
                Messenger.Broadcast("mg_gfvCreateUIView", parentInAppUIView, gameObject);
            else
                Debug.LogError((gameObject.name + ":IAPUILockButton: Not config Get Full Version !").AddTime());
        }
    } // DoCreateUIView

    /// <summary>
    /// DoAwake
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();

        // This is reset on every awake, so an object reused from a pool checks its unlock state
        // again.
        __unlockProduct = false;
        _iapSettings = AppSettings.instance.iap;
        _iapEnable = _iapSettings.enabled;

        _beforeCreateUIView = !_iapEnable ? "mg_gfvBeforeCreateUIView" : "mg_iapBeforeCreateUIView";
        _cancelCreateUIView = !_iapEnable ? "mg_gfvCancelCreateUIView" : "mg_iapCancelCreateUIView";
        _products = InAppProducts.instance;

        // Already unlocked buttons return early, before any listeners are added, so DoDestroy
        // removal guards must tolerate the absence.
        DoUnlockProduct(true);

        if (__unlockProduct)
            return;

        // Listeners are added only when IAP is enabled, which matches the condition DoDestroy uses
        // to remove them.
        if (_iapEnable)
        {
            Messenger.AddListener<bool>("mg_iapUIViewAfterClose", DoUnlockProduct);
            Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
            Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
        }

        // Если уже настроено событие то переменная торговой точки не актуальна 
        if ((parentInAppUIView == null) && forceUIContainer)
            parentInAppUIView = AppState.instance.uiContainer;

        // Gives the store extra frames to finish loading when the first unlock check ran too
        // early.
        if (asyncDelayRetryUnlock > 0)
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(asyncDelayRetryUnlock, () => DoUnlockProduct(true)));
    } // DoAwake

    protected override bool DoBreakTouch()
    {
        var appState = AppState.instance;
        // A touch is blocked while any UI view is shown, while widgets are globally locked, once
        // the product is unlocked, or when no product name is set.
        return appState.isShowUIView || appState.lockWidgets || __unlockProduct || string.IsNullOrEmpty(productName);
    } // DoBreakTouch

    protected override void DoTouch()
    {
        DoCreateUIView();
    } // DoTouch

    protected override void DoDestroy()
    {
        // Same condition as the subscription in DoAwake; _iapEnable does not change after awake.
        if (_iapEnable)
        {
            if (Messenger.eventTable.ContainsKey("mg_iapUIViewAfterClose"))
                Messenger.RemoveListener<bool>("mg_iapUIViewAfterClose", DoUnlockProduct);
            if (Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
                Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
            if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
                Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
        }
    } // DoDestroy

    /// <summary>
    /// OnEnable can run before DoAwake has cached _products, depending on the order in which the
    /// base class calls it.
    /// </summary>
    void OnEnable()
    {
        // Прошло достаточно времени для загрузки приложения, то смогули разблокировать это кнопку
        if (!__unlockProduct)
            DoUnlockProduct(true);
    } // OnEnable
} // class IAPUILockButton

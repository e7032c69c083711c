using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Автоматическая покупка полного варианта, с ожиданием закрытия и соответствующим deeplink для покупки
/// компонента из ниже перечисленных, только для IAP, так как upGUI всё заменяет нативное окно и не работает.
///  %IAPUIViewController% %IAPUILockButton% %IAPUICommandButton% %IAPUIAutoPurchase%
/// Есть ошибка при начале процесса покупки игнорируются события Touch? есть или нет, важно , что исключение не вызывается. 
/// По сути в такой момент не может начаться процесс IAP => выполняется левая неположенная по логике работы работы виджет.
/// Любой процесс IAP начинается из событий UnityEngine.TouchPhase которые через Debug.isDebugBuild .. "mg_inputManagerTouchEvent"
/// или AppState.instance.lockWidgets = true. Возможно при начале процесса покупки полного варианта ни обрабатывается других событий Touch
/// (требуется проверить, однв 100% проверить это технически невозможно) , чтобы кроме этого варианта не началось других процессов IAP???
/// </summary>
/// <media name="file" value="DevelopmentSources/logic/iap/IAPUIAutoPurchase.cs" />
public class IAPUIAutoPurchase : MonoBehaviour
{
    /// <summary>
    /// Only Purchase is meant to be used here; Awake logs an error for any other action but
    /// continues anyway.
    /// </summary>
    public IAPAction action = IAPAction.Purchase;
    public string productId = "";

    /// <summary>
    /// Для предотврадения двойного Close </summary>
    bool __doPurchase;
    /// <summary>
    /// Starts as true and latches to false on the first successful unlock query; it is never set
    /// back to true.
    /// </summary>
    bool _productLocked = true;
    bool _doClose;

    protected bool productLocked
    {
        get
        {
            // The store is queried only while the product is still locked, so an unlocked result
            // is cached.
            if (_productLocked)
                _productLocked = !InAppProducts.instance.GetUnlock(productId);
            return _productLocked;
        }
    } // productLocked

    /// <summary>
    /// The first time the window enables this action, the command is sent once; __doPurchase blocks
    /// any repeat.
    /// </summary>
    protected void OnCommandCanExecute(List<IAPAction> actions, bool aCanExecute)
    {
        if (__doPurchase || _doClose)
            return;

        if (aCanExecute && actions.Contains(action))
        {
            __doPurchase = true;
            Messenger.Broadcast("mg_iapUICommand", action, productId);
        }
    } // OnCommandCanExecute

    /// <summary>
    /// A completion with either result for this product closes the window after 1 second; _doClose
    /// makes the close happen once.
    /// </summary>
    void OnPurchaseComplete(string a_productId, bool success)
    {
        if (_doClose)
            return;
        if (productId != a_productId)
            return;

        _doClose = true;
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, () => Messenger.Broadcast("mg_iapUICommand", IAPAction.Close, string.Empty)));
    } // OnPurchaseComplete


    void Awake()
    {
        if (action != IAPAction.Purchase)
        {
            Debug.LogError((name + ":Автоматическая покупка доступа допускается только для IAPAction.Purchase: ").AddTime());
        }

        // An already owned product skips purchasing and closes the window after 3 seconds.
        if (productLocked)
        {
            Messenger.AddListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
            Messenger.AddListener<string, bool>("mg_iapUIPurchaseComplete", OnPurchaseComplete);
        }
        else
        {
            _doClose = true;
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(3f, () => Messenger.Broadcast("mg_iapUICommand", IAPAction.Close, string.Empty)));
        }
    } // Awake

    void OnDestroy()
    {
        // The entry can exist with no handlers; removal runs only when the table lookup finds a
        // live delegate.
        if (Messenger.eventTable.ContainsKey("mg_iapUICmdCanExecute"))
        {
            var handlers = Messenger.eventTable["mg_iapUICmdCanExecute"];
            if (handlers != null)
                Messenger.RemoveListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
        }

        if (Messenger.eventTable.ContainsKey("mg_iapUIPurchaseComplete"))
        {
            var handlers = Messenger.eventTable["mg_iapUIPurchaseComplete"];
            if (handlers != null)
                Messenger.RemoveListener<string, bool>("mg_iapUIPurchaseComplete", OnPurchaseComplete);
        }
    } // OnDestroy
} // class IAPUIAutoPurchase

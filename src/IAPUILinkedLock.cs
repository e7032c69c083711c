using UnityEngine;

/// <summary>
/// Чтобы связанный lockButton не мешал клику, есть два способа
/// выключить его %IAPUILockButton.DependencyDoTouch%
/// или уничтожить %DoUnlockProductComplete%</summary> 
/// <media name="file" value="DevelopmentSources/logic/iap/IAPUILinkedLock.cs" />
public class IAPUILinkedLock : MonoBehaviour
{
    /// <summary>
    /// Used only when productId is empty; the lock is then removed when this exact button reports
    /// an unlock.
    /// </summary>
    public GameObject lockButton;
    /// <summary>
    /// When set, this takes priority over lockButton and the lock matches unlock broadcasts by
    /// product id.
    /// </summary>
    public string productId;

    /// <summary>
    /// Функция для предотвращения отправки запросов в IAP и их обработке. 
    /// </summary>
    bool __unlockProduct;

    /// <summary>
    /// сработает после DoUnlockProduct из IAPUILockButton или внешней торговой точки </summary>
    void DoUnlockProductComplete(string p_productId, GameObject p_lockButton)
    {
        // Once the product is known to be unlocked, this object is already being destroyed, so
        // later broadcasts are ignored.
        if (__unlockProduct)
            return;

        // The product id is checked first; lockButton is compared only when no product id is
        // configured.
        if (!string.IsNullOrEmpty(productId))
        { // разблокировка лока по базовой корзине productId
            if (productId == p_productId)
                Destroy(gameObject);
        }
        else if ((lockButton != null) && (lockButton == p_lockButton))
        { // разблокировка заданная через lockButton
            Destroy(gameObject);
        }
    } // DoUnlockProductComplete

    /// <summary>
    /// Polls the product store directly, so a lock placed after the unlock broadcast still removes
    /// itself.
    /// </summary>
    void DoCheckUnlockProduct()
    {
        if (__unlockProduct)
            return;

        // With no productId the flag stays false, and only the broadcast path can remove the lock.
        if (!string.IsNullOrEmpty(productId))
            __unlockProduct = InAppProducts.instance.GetUnlock(productId);


        if (__unlockProduct && (gameObject != null))
        {
            // Deactivating first hides the lock in this frame, because Destroy takes effect only
            // at the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    } // DoCheckUnlockProduct

    void Awake()
    {
        // The listener is subscribed before the check, so a broadcast raised during the check is
        // not missed.
        Messenger.AddListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProductComplete);
        DoCheckUnlockProduct();
    } // Awake

    void OnEnable()
    {
        // Rechecks on each enable because the purchase may have completed while this object was
        // inactive.
        DoCheckUnlockProduct();
    } // OnEnable

    void OnDestroy()
    {
        // Removal is guarded by the table lookup so that destroying the lock never touches an
        // event that is not registered.
        if (Messenger.eventTable.ContainsKey("mg_iapUnlockProductComplete"))
            Messenger.RemoveListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProductComplete);

    }
} // class IAPUILinkedLock

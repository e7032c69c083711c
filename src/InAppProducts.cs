using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The store: whether a product is owned, and the service behind the in-app purchase window. It also
/// stands in for the device's billing service, answering as a device on which nothing was bought and
/// nothing can be: the product request is answered, every purchase and restore fails with a reason.
/// Only MarkOwned, which no part of the game calls, makes a product owned.
/// </summary>
public class InAppProducts : GlobalSingletonBehaviour<InAppProducts>
{
    /// <summary>
    /// Free bytes the device needs to download the products' information; below this the window closes.
    /// </summary>
    public long minFreeSpace = 10L * 1024 * 1024;

    readonly HashSet<string> _owned = new HashSet<string>();
    GameObject _uiView;
    MageAppUIViewMode _uiViewMode;
    string _productName;

    public bool GetUnlock(string productName)
    {
        return _owned.Contains(productName);
    }

    /// <summary>
    /// Records a product as bought on this device: a test's own call, as a billing service that had sold it would.
    /// </summary>
    public void MarkOwned(string productName)
    {
        _owned.Add(productName);
    }

    /// <summary>
    /// Opens the store window of the current language (else the default one's) under parent, with the
    /// InAppView bit; one window at a time.
    /// </summary>
    void OnCreateUIView(string productName, GameObject parent)
    {
        if (_uiView != null)
            return;

        var settings = AppSettings.instance.iap;
        var path = settings.uriPrefabs.SafeGetByDefKey(AppState.instance.currentLang, AppSettings.instance.ui.defaultLang);
        var prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("InAppProducts: no store window at '" + path + "'");
            return;
        }

        _productName = productName;
        _uiViewMode = settings.uiViewMode;
        AppState.instance.uiViewMode |= _uiViewMode;
        _uiView = Instantiate(prefab, parent ? parent.transform : null);
        _uiView.name = prefab.name;
        Debug.Log("InAppProducts: store window '" + path + "' for '" + productName + "' opened, view mode " + AppState.instance.uiViewMode);
    }

    void OnReqProduct()
    {
        Debug.Log("InAppProducts: product '" + _productName + "' found, not bought");
        Messenger.Broadcast("mg_iapReqProductComplete", true);
    }

    void OnAction(IAPAction action, string productId)
    {
        string error = action == IAPAction.Restore
            ? "No purchases to restore."
            : "The billing service is unavailable on this device.";
        Debug.Log("InAppProducts: " + action + " '" + productId + "' failed: " + error);
        Messenger.Broadcast("mg_iapActionComplete", action, productId, false, error);
    }

    void OnCloseUIView(bool didRefreshing)
    {
        if (_uiView != null)
            Destroy(_uiView);
        _uiView = null;
        AppState.instance.uiViewMode &= ~_uiViewMode;
        _uiViewMode = MageAppUIViewMode.Normal;
        Debug.Log("InAppProducts: store window closed, view mode " + AppState.instance.uiViewMode);
        Messenger.Broadcast("mg_iapUIViewAfterClose", didRefreshing);
    }

    protected override void DoAwake()
    {
        Messenger.AddListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
        Messenger.AddListener("mg_iapReqProduct", OnReqProduct);
        Messenger.AddListener<IAPAction, string>("mg_iapAction", OnAction);
        Messenger.AddListener<bool>("mg_iapCloseUIView", OnCloseUIView);
    }

    protected override void DoDestroy()
    {
        Messenger.RemoveListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
        Messenger.RemoveListener("mg_iapReqProduct", OnReqProduct);
        Messenger.RemoveListener<IAPAction, string>("mg_iapAction", OnAction);
        Messenger.RemoveListener<bool>("mg_iapCloseUIView", OnCloseUIView);
    }
}

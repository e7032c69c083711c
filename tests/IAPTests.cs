/*
 * Checks the purchase lock, the store window and the full-version window by tapping world points
 * on the view scene that ViewTests.Scene builds. Scene adds the lock for product numbers; Tap
 * converts points through TouchTests.At, and PassGate does the two-finger swipe that clears the
 * parental gate. Text and CanExecute find the open window's objects by name, so they need that
 * window shown. The last test checks per-country price tiers on a product built directly.
 */
using System.IO;
using RENNOVIA.Services.IAP;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The lock on product "numbers", the store window and the full-version window, on a 1024x768 screen.</summary>
public class IAPTests
{
    const string PaidAppPage = "market://details?id=com.bridetia.gamefull";

    /// <summary>The view scene with the lock on "numbers" at (-3, -2); the store window's buttons open at
    /// Purchase (-2, 0), Restore (2, 0), Close (4, 3); the full-version window's at GetFullVersion (0, 0), Close (4, 3).</summary>
    static IAPUILockButton Scene()
    {
        ViewTests.Scene();
        var go = new GameObject("Lock");
        // Kept inactive until collider, component and product name are set, so the component's
        // Awake and OnEnable already see productName.
        go.SetActive(false);
        go.transform.position = new Vector3(-3, -2, 0);
        go.AddComponent<BoxCollider>();
        var lockButton = go.AddComponent<IAPUILockButton>();
        lockButton.productName = "numbers";
        go.SetActive(true);
        EngineLoop.RunSeconds(0.1f);
        return lockButton;
    }

    static void Tap(float x, float y) { ViewTests.Tap(TouchTests.At(x, y)); }

    /// <summary>Past the parental gate: a grown-up's two-finger swipe down, clear of every button.</summary>
    static void PassGate() { ViewTests.Swipe2(TouchTests.At(-5.5f, 2.5f), TouchTests.At(-5.5f, -1.5f)); }

    /// <summary>
    /// GameObject.Find returns only active objects, so these helpers work only while a window is
    /// shown.
    /// </summary>
    static bool CanExecute(string button) { return GameObject.Find(button).GetComponent<ButtonWidget>().widgetSettings.canExecute; }

    static string Text() { return GameObject.Find("TextIAPMessage").GetComponent<TextMeshPro>().text; }

    [Fact]
    public void LockOpensTheStoreWindowWherePurchaseBehindTheGateFailsAndCloseClearsTheView()
    {
        IAPUILockButton lockButton = Scene();
        AppState state = AppState.instance;

        Tap(-3, -2);
        GameObject window = GameObject.Find("IAPUIView");
        Assert.Same(state.uiContainer.transform, window.transform.parent);
        Assert.True(state.isShowInAppUIView);
        Assert.True(CanExecute("Purchase") && CanExecute("Restore"));

        // Escape over the window closes only the gate.
        Tap(-2, 0);
        // The first Purchase tap raises the gate; Escape closes the gate alone, leaving the window
        // with a usable Close.
        ViewTests.Key(KeyCode.Escape);
        Assert.False(state.isShowParentalGate);
        Assert.True(CanExecute("Close"));
        Tap(-2, 0);
        Assert.True(state.isShowParentalGate);
        // The message stays empty behind the gate; only passing it starts the purchase, which
        // fails with the canceled message.
        Assert.Equal("", Text());
        PassGate();
        Assert.Equal("PURCHASE CANCELED!\r\nThe billing service is unavailable on this device.", Text());

        // Close clears the message at once, but the window lasts past four seconds and is gone by
        // 5.5 s, with the lock still there and numbers still locked.
        Tap(4, 3);
        Assert.Equal("", Text());
        EngineLoop.RunSeconds(4f);
        Assert.NotNull(GameObject.Find("IAPUIView"));
        EngineLoop.RunSeconds(1.5f);
        Assert.Null(GameObject.Find("IAPUIView"));
        Assert.Equal(MageAppUIViewMode.Normal, state.uiViewMode);
        Assert.True(lockButton != null && lockButton.gameObject.activeSelf);
        Assert.False(InAppProducts.instance.GetUnlock("numbers"));
    }

    [Theory]
    [InlineData(true, "Cannot connect to Google Play!", 3f)]
    [InlineData(false, "THE DEVICE DOES NOT HAVE", 5f)]
    public void OfflineOrShortOfDiskSpaceTheWindowSaysSoAndCloses(bool offline, string says, float shownFor)
    {
        Scene();
        // Either no network, or a free-space minimum one byte above what the device reports.
        if (offline)
            Application.internetReachability = NetworkReachability.NotReachable;
        else
            InAppProducts.instance.minFreeSpace = SysUtilsProxy.freeDiskSpace + 1;
        try
        {
            Tap(-3, -2);
            Assert.StartsWith(says, Text());
            // In both failures Purchase and Close are disabled and the window closes by itself
            // within shownFor plus 5.5 s.
            Assert.False(CanExecute("Purchase") || CanExecute("Close"));
            EngineLoop.RunSeconds(shownFor + 5.5f);
            Assert.Null(GameObject.Find("IAPUIView"));
            Assert.False(AppState.instance.isShowUIView);
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    [Fact]
    public void AProductTheStoreMarksOwnedTakesTheLockAndItsLinkedLocksAwayAtTheRestoreRefresh()
    {
        IAPUILockButton lockButton = Scene();
        var byId = new GameObject("LinkedById").AddComponent<IAPUILinkedLock>();
        byId.productId = "numbers";
        var byButton = new GameObject("LinkedByButton").AddComponent<IAPUILinkedLock>();
        byButton.lockButton = lockButton.gameObject;

        Tap(-3, -2);
        // Owned is marked only after the window is open; the lock survives the gate and goes with
        // both linked locks within five seconds.
        InAppProducts.instance.MarkOwned("numbers");
        Tap(2, 0);
        PassGate();
        Assert.NotNull(lockButton);
        EngineLoop.RunSeconds(5f);
        Assert.Null(GameObject.Find("IAPUIView"));
        Assert.True(lockButton == null && byId == null && byButton == null);
    }

    [Fact]
    public void AutoPurchaseBuysWithoutTheGateAndClosesTheWindowWhenThePurchaseFails()
    {
        Scene();
        // With an auto-purchase object, the lock tap buys at once with no gate, and the failed
        // purchase's window closes within 6.5 s.
        new GameObject("AutoPurchase").AddComponent<IAPUIAutoPurchase>().productId = "numbers";

        Tap(-3, -2);
        Assert.False(AppState.instance.isShowParentalGate);
        Assert.StartsWith("PURCHASE CANCELED!", Text());
        EngineLoop.RunSeconds(6.5f);
        Assert.Null(GameObject.Find("IAPUIView"));
    }

    [Fact]
    public void TheFullVersionsShortIdIsTheOneItsAppIdEndsWith()
    {
        AppSettings.AppInformation info = AppSettings.instance.appInfo;
        Assert.EndsWith("." + info.fullVersionShortBundleId, info.fullVersionAppId);
    }

    [Fact]
    public void WithoutInAppPurchasesTheLockOpensTheFullVersionWindowWhoseButtonBehindTheGateOpensThePaidAppsPage()
    {
        AppSettings.IAPSettings iap = AppSettings.instance.iap;
        iap.enabled = false;
        try
        {
            Scene();
            GFVController gfv = GFVController.instance;
            AppState state = AppState.instance;

            Tap(-3, -2);
            Assert.Same(state.uiContainer.transform, GameObject.Find("GetFullVersionUIView").transform.parent);
            Assert.Equal(MageAppUIViewMode.BuyFullVersionView, state.uiViewMode);
            // GetFullVersion behind the gate opens the paid app's page and closes the window; a
            // second window is then closed with Close at (4, 3).
            Tap(0, 0);
            PassGate();
            Assert.Equal(PaidAppPage, Application.lastOpenedUrl);
            Assert.Null(GameObject.Find("GetFullVersionUIView"));
            Assert.Equal(MageAppUIViewMode.Normal, state.uiViewMode);

            Tap(-3, -2);
            Tap(4, 3);
            EngineLoop.RunSeconds(0.2f);
            Assert.Null(GameObject.Find("GetFullVersionUIView"));
            Assert.False(state.isShowUIView);
        }
        finally { iap.enabled = true; }
    }

    [Fact]
    public void ACountryPriceTierStaysCurrentWhenTheStoresGenericKeyNamesAnother()
    {
        Engine.Fresh();
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "remote-settings.json"),
            "{ \"std_iap_numbers_RU\": \"numbers.ru\", \"std_iap_numbers\": \"numbers.sale\" }");
        var product = new IAPProduct("numbers", IAPProductType.NonConsumable, "numbers.std");
        product.tires.Add(new IAPBaseProduct("numbers.ru"));
        product.tires.Add(new IAPBaseProduct("numbers.sale"));

        // Called twice so the second update, with a tier already chosen, must also keep the
        // country tier instead of the generic key's tier.
        product.UpdateCountryCode(MageAppCountryCode.RU);
        product.UpdateCountryCode(MageAppCountryCode.RU);
        Assert.Equal("numbers.ru", product.bundle);
    }
}

/*
 * A button widget that loads a view prefab from Resources, instantiates it and places it under a
 * container. DoTouch sets the mode bit in AppState.uiViewMode and broadcasts BeforeCreateUIView,
 * then calls OnAction directly or after the parental gate; cancelling the gate undoes the bit and
 * broadcasts CancelCreateUIView. OnAction can wrap DoAction in a fade, holding canExecute false
 * until it ends. DoAction caches the prefab, adjusts InfoView menus, positions the instance and
 * broadcasts ShowUIView with a success flag. A CloseUIView listener, added in DoAwake and removed
 * in DoDestroy, clears the bit when a view with a matching mode closes.
 */
using System;
using UnityEngine;
using FullInspector;
using Mage;
using Mage.Effects;
using Mage.Windows;

[DisallowMultipleComponent]
public class OpenUIView : ButtonWidget
{
  [InspectorName("UIContainer")]
  [InspectorHeader("Настройки создания UIView")]
  [InspectorCategory("Action"), InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
  public GameObject UIContainer;

  /// <summary>
  /// This is the base resource path; in free builds suffixed variants of it are tried first.
  /// </summary>
  [InspectorCategory("Action")]
  public string uriUIView = "UI/infoUIView";

  [InspectorComment(CommentType.None, "Режим отображения UIView")]
  [InspectorCategory("Action")]
  public MageAppUIViewMode modeUIView;

  [InspectorCategory("Action"), InspectorComment(CommentType.None, "Эффект перехода")]
  public bool fading;

  [InspectorCategory("Action"), InspectorName("Auto Bind UIContainer")]
  public bool autoBindUIContainer = true ;

  /// <summary>
  /// The position, rotation and scale are applied as local values under UIContainer, and only when
  /// a container exists at creation time.
  /// </summary>
  [InspectorCategory("Action"), InspectorShowIf("isUIContainer"), InspectorName("Position UIView"), InspectorTooltip("Относительно родительский объект UIContainer")]
  public Vector3 positionUIView = Vector3.zero;

  [InspectorCategory("Action"), InspectorShowIf("isUIContainer"), InspectorName("Rotation UIView"), InspectorTooltip("Относительно родительский объект UIContainer")]
  public Quaternion rotationUIView = Quaternion.identity;

  [InspectorCategory("Action"), InspectorShowIf("isUIContainer"), InspectorName("Scale UIView"), InspectorTooltip("Относительно родительский объект UIContainer")]
  public Vector3 scaleUIView = Vector3.one;

  [InspectorCategory("Action"), InspectorShowIf("fading")]
  public float fadingOutTime = .5f;

  [InspectorCategory("Action"), InspectorShowIf("fading")]
  public float fadingInTime = .5f;

  /// <summary>
  /// Holds the loaded prefab asset, not the instance; every touch instantiates a new copy from it.
  /// </summary>
  private GameObject         _handleView;
  private AppState           _appState;

  /// <summary>
  /// Drives InspectorShowIf: it is true when a container is set or will be looked up by name in
  /// DoAwake.
  /// </summary>
  private bool isUIContainer
  {
    get { return UIContainer != null || autoBindUIContainer; } 
  }

  private GameObject GetHandleUIView()
  {
    if (this._handleView != null)
      return this._handleView;
    // For free apps the lookup order is the path plus the free type's string, then the path plus
    // "Lite", then the bare path. For example, "UI/infoUIView" falls back to "UI/infoUIViewLite"
    // and finally to "UI/infoUIView".
    if (AppSettings.instance.appInfo.activeAppType == MageAppType.free)
    {
      this._handleView = Resources.Load<GameObject>(this.uriUIView + MageAppType.free.ConvertToString());
      if (this._handleView == null)
         this._handleView = Resources.Load<GameObject>(this.uriUIView + "Lite");
      if (this._handleView == null)
        this._handleView = Resources.Load<GameObject>(this.uriUIView);
    }
    else
      this._handleView = Resources.Load<GameObject>(this.uriUIView);
    // If nothing is found this returns null and the cache stays empty, so the next call tries
    // again.
    return this._handleView;
  }

  private void OnCloseUIView(MageAppUIViewMode mode)
  {
    // The comparison is an exact equality, so a broadcast carrying combined flags does not clear
    // this widget's bit.
    if (mode != modeUIView)
      return;
    this._appState.uiViewMode &= ~modeUIView;
  }

  protected override void DoAwake()
  {
    base.DoAwake();
    this._appState = AppState.instance;
    Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", this.OnCloseUIView);
    // The container is looked up by the object name "UIContainer". If none is found it stays null
    // and new views are left unparented.
    if (UIContainer == null && autoBindUIContainer)
      this.UIContainer = GameObject.Find("UIContainer");
  }

  protected override bool DoBreakTouch()
  {
    // Unlike ActiveUIView, this also refuses a touch while AppState.isShowUIView is true.
    return !widgetSettings.canExecute || this._appState.isShowUIView || this._appState.lockWidgets;
  }

    protected void DoAction()
    {
        if (this._handleView == null)
        {
            this._handleView = GetHandleUIView();
            Debug.Log("::::this._handleView = this.GetHandleUIView();");
        }
        // When the prefab is missing nothing is created, but ShowUIView is still broadcast with
        // false.
        bool flagTrue = this._handleView != null;
        if (flagTrue)
        {
            Debug.Log("::::flagTrue");
           
            GameObject handleView = Instantiate(this._handleView);
            // For InfoView, an ad call is made. Inside the "basic_MENU" child, every direct child
            // except "back_basic_menu" is deactivated, and within that one the RateApp, Support
            // and DevSite entries are hidden.
            if (modeUIView == MageAppUIViewMode.InfoView)
            {
                YAdsController.ShowInsert(2, "插屏_暂停");

                GameObject menu = MgUnityExtension.FindChild(handleView, "basic_MENU");
                if (menu)
                {
                    for (int i = 0; i < menu.transform.childCount; i++)
                    {
                        if (menu.transform.GetChild(i).name != "back_basic_menu")
                        {
                            menu.transform.GetChild(i).gameObject.SetActive(false);
                        }
                        else
                        {
                            for (int x = 0; x < menu.transform.GetChild(i).transform.childCount; x++)
                            {
                                if (menu.transform.GetChild(i).GetChild(x).name == "RateApp" 
                                    || menu.transform.GetChild(i).GetChild(x).name == "Support"
                                    || menu.transform.GetChild(i).GetChild(x).name == "DevSite")
                                {
                                    menu.transform.GetChild(i).GetChild(x).gameObject.SetActive(false);
                                }                                                             
                            }
                        }
                    }
                }
            }
            else if (modeUIView == MageAppUIViewMode.SettingsView)
            {
                Debug.LogError("打开声音窗口窗口");
            }

            if (this.UIContainer)
            {
                Debug.Log("::::if (this.UIContainer)");
                // Assigning the parent keeps the world pose, but the next three lines overwrite
                // the local values, so the final pose is relative to the container.
                handleView.transform.parent = this.UIContainer.transform;
                handleView.transform.localPosition = this.positionUIView;
                handleView.transform.localRotation = this.rotationUIView;
                handleView.transform.localScale = this.scaleUIView;
            }
        }
        // The ShowUIView broadcast is made only when the messenger's event table has an entry for
        // it.
        if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.ShowUIView"))
        {
            Debug.Log("::::if Messenger.eventTable.ContainsKey( MageAppUIViewEvent.ShowUIView ))");
            Messenger.Broadcast("MageAppUIViewEvent.ShowUIView", this.modeUIView, flagTrue);
        }
    }

    protected void OnAction()
  {
    if (!this.fading)
    {
      this.DoAction();
        return;

    }

    // The timing matches ActiveUIView: with 0.5 s defaults the view is created at 0.7 s and
    // touches are accepted again at 2.2 s.
    widgetSettings.canExecute = false;
          MgScreenFaderController.Run(MageAppFadingMode.OutContinued, this.fadingOutTime);
          Debug.Log(":::MageAppFadingMode.OutContinued");
          this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingOutTime + 0.2f, delegate
          {
              DoAction();
              MgScreenFaderController.Run(MageAppFadingMode.In, this.fadingInTime);
              Debug.Log(":::MageAppFadingMode.in");
              this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate
              {
                  this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingInTime, delegate
                  {
                      widgetSettings.canExecute = true;
                      Debug.Log("this.widgetSettings.canExecute = true;");

                  }));
              }));
          }));
  }

  protected override void DoTouch()
  {
    // This covers a touch that arrives before DoAwake has cached the state.
    if (this._appState == null)
      this._appState = AppState.instance;

    if (!widgetSettings.canExecute || this._appState.isShowUIView || this._appState.lockWidgets)
        return;

    // The bit is set before the gate so that listeners of BeforeCreateUIView see it; the cancel
    // callback removes it.
    this._appState.uiViewMode |= modeUIView;
    Messenger.Broadcast("MageAppUIViewEvent.BeforeCreateUIView", modeUIView);
    if (widgetSettings.parentalGate)
    {
      this._appState.parentalGateSvc.CreateUIView(delegate
      {
        this.OnAction();
      }, delegate
      {
        this._appState.uiViewMode &= ~modeUIView;
        Messenger.Broadcast("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
      });
      return;
    }
    this.OnAction();
  }

  protected override void DoDestroy()
  {
    // The listener is removed only when the event table still holds the CloseUIView key.
    if (!Messenger.eventTable.ContainsKey("MageAppUIViewEvent.CloseUIView"))
      return;
    Messenger.RemoveListener<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", this.OnCloseUIView);
  }
}

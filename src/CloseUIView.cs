/*
 * A button widget that destroys a view object, by default its own parent, and clears that view's
 * mode bit in AppState.uiViewMode. DoTouch calls beforePrefabCloseEvent, broadcasts CloseUIView,
 * destroys the view and then broadcasts AfterCloseUIView. With fading, the destroy and the after
 * event wait for the fade-out plus 0.2 s, while lockWidgets and canExecute are held and then
 * restored. A refused touch broadcasts breakCloseUIView instead. When isHookEsc is set, the Escape
 * key also triggers the touch unless the parental gate is showing.
 */
using System;
using UnityEngine;
using FullInspector;
using Mage;
using Mage.Windows;
using Mage.Effects;

[DisallowMultipleComponent]
public class CloseUIView : ButtonWidget
{
  [InspectorMargin(16)]
  [InspectorHeader("Настройки закрытия UIView")]
  [InspectorCategory("Action")]
  public GameObject UIView;

  [InspectorCategory("Action")]
  public MageAppUIViewMode UIViewMode;

  [InspectorCategory("Action")]
  public bool callUnloadAssets;

  [InspectorCategory("Action"), InspectorComment(CommentType.None, "Обрабатывать Esc")]
  public bool isHookEsc;

  [InspectorCategory("Action"), InspectorComment(CommentType.None, "Эффект перехода")]
  public bool fading;
  [InspectorCategory("Action"), InspectorShowIf("fading")]
  public float fadingOutTime = .5f;

  [InspectorCategory("Action"), InspectorShowIf("fading")]
  public float fadingInTime = .5f;

  /// <summary>
  /// Called with this widget just before the CloseUIView broadcast, in both the fading and the
  /// direct path.
  /// </summary>
  public Action<MonoBehaviour> beforePrefabCloseEvent;

  protected override void DoAwake()
  {
    // This fallback needs a parent transform; a root-level widget with no target set would fail
    // here.
    if (UIView == null)
      UIView = transform.parent.gameObject;
  }

  protected void OnAction()
  {
    if (UIView != null)
    {
      UnityEngine.Object.Destroy(UIView);
      // Clearing the reference makes any later touch return early in DoTouch.
      UIView = null;
    }
  }

  protected override bool DoBreakTouch()
  {
    bool refused = base.DoBreakTouch();
    if (refused)
      Messenger.Broadcast("MageAppUIViewEvent.breakCloseUIView", UIViewMode);
    return refused;
  }

  protected override void DoTouch()
  {
    if (UIView == null)
      return;
    // The view's mode bit is cleared here, so a view that its opener does not watch (the info view)
    // is not left marked as shown.
    AppState.instance.uiViewMode &= ~UIViewMode;
    if (!fading)
    {
      if (beforePrefabCloseEvent != null)
        beforePrefabCloseEvent(this);
      Messenger.Broadcast("MageAppUIViewEvent.CloseUIView", UIViewMode);
      OnAction();
      Messenger.Broadcast("MageAppUIViewEvent.AfterCloseUIView", UIViewMode);
    }
    else
    {
        if (beforePrefabCloseEvent != null)
            beforePrefabCloseEvent(this);
        Messenger.Broadcast("MageAppUIViewEvent.CloseUIView", UIViewMode);

        widgetSettings.canExecute = false;
      // The previous lock state is saved and restored later, so a lock that was already held
      // before the fade is not released by this widget.
      bool lockState = AppState.instance.lockWidgets;
      // The mode is captured at touch time, so the after event carries that value even if the
      // field changes during the fade.
      var mode = UIViewMode;
        AppState.instance.lockWidgets = true;
        MgScreenFaderController.Run(MageAppFadingMode.OutContinued, this.fadingOutTime);
      this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingOutTime + 0.2f, delegate
      {
        widgetSettings.canExecute = true;
        AppState.instance.lockWidgets = lockState;

        OnAction();
        Messenger.Broadcast("MageAppUIViewEvent.AfterCloseUIView", mode);
      }));
    }
  }

  protected override void DoDestroy()
  {
      GlobalSingletonBehaviour<AppState>.instance.breakScroll = false;
    if (callUnloadAssets)
      Resources.UnloadUnusedAssets();
  }

    private void Update()
    {
        if (!isHookEsc)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape) && !GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate)
        {
            // Resetting input keeps the same Escape release from being handled again elsewhere in
            // this frame.
            Input.ResetInputAxes();
            Touch();
        }
    }
}

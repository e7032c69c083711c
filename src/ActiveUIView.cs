/*
 * A button widget that shows or hides an existing scene object when touched, and records the
 * change in the shared AppState. DoTouch first sets or clears the modeUIView bit in
 * AppState.uiViewMode and broadcasts a before-create or close event. It then calls OnAction either
 * directly or once the parental gate is passed. OnAction either toggles the object at once or runs
 * a fade-out, toggle and fade-in sequence, keeping widgetSettings.canExecute false until it ends.
 */
using System;
using UnityEngine;
using FullInspector;
using Mage;
using Mage.Effects;
using Mage.Windows;

[DisallowMultipleComponent]
public class ActiveUIView : ButtonWidget
{
  [InspectorHeader("Параметры Active UIView")]
  [InspectorCategory("Action")]
  [InspectorMargin(16), InspectorOrder(1)]
  public MageAppUIViewMode modeUIView;

  [InspectorOrder(1.1), InspectorCategory("Action")]
  public GameObject UIView;

  [InspectorOrder(1.2), InspectorCategory("Action"), InspectorComment(CommentType.Info, "Если makeActive == true то UIView делается активным")]
  public bool makeActive = true;

  [InspectorCategory("Action"), InspectorComment(CommentType.None, "Эффект перехода")]
  public bool fading;

  [InspectorCategory("Action"), InspectorShowIf("fading")]
  public float fadingOutTime = .5f;

  [InspectorCategory("Action"), InspectorShowIf("fading")]
  public float fadingInTime = .5f;

  private AppState         _appState;

  protected override void DoAwake()
  {
    base.DoAwake();
    // The cached AppState is read by DoBreakTouch and DoTouch without a null check, so DoAwake
    // must run before any touch.
    this._appState = AppState.instance;
  }

  protected override bool DoBreakTouch()
  {
    return !widgetSettings.canExecute || this._appState.lockWidgets;
  }

  protected void DoAction()
  {
    if (this.UIView != null)
      this.UIView.SetActive(makeActive);
  }

  protected void OnAction()
  {
    if (!this.fading)
    {
      this.DoAction();
      return;
    }
    // With the default times of 0.5 s, the object is toggled 0.7 s after the touch and canExecute
    // becomes true again 0.7 + 1 + 0.5 = 2.2 s after it. The DoTouch check fails in the meantime,
    // so repeated touches are ignored.
    widgetSettings.canExecute = false;
    MgScreenFaderController.Run(MageAppFadingMode.OutContinued, this.fadingOutTime);
    this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingOutTime + 0.2f, delegate
    {
      DoAction();
      MgScreenFaderController.Run(MageAppFadingMode.In, this.fadingInTime);
      this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate
      {
        this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.fadingInTime, delegate
        {
          widgetSettings.canExecute = true;
        }));
      }));
    }));
  }

  protected override void DoTouch()
  {
    Debug.LogError("点击关卡名字");
    // A missing target returns before any mode bit or event changes.
    if (this.UIView == null) return;
    if (!widgetSettings.canExecute || this._appState.lockWidgets)
    {
      Debug.LogError("被返回掉了");
      return;
    }
    if (makeActive)
    {
      // The bit is set before the parental gate appears, which is why the cancel callback has to
      // clear it again.
      this._appState.uiViewMode |= modeUIView;
      Messenger.Broadcast("MageAppUIViewEvent.BeforeCreateUIView", modeUIView);
    }
    else
    {
      this._appState.uiViewMode &= ~modeUIView;
      Messenger.Broadcast("MageAppUIViewEvent.CloseUIView", modeUIView);
    }
    if (widgetSettings.parentalGate)
    {
        _appState.parentalGateSvc.CreateUIView(delegate
        {
            OnAction();
        }, delegate
        {
            // Only an opening touch is rolled back on cancel.
            if (makeActive)
            {
                _appState.uiViewMode &= ~modeUIView;
                Messenger.Broadcast("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
            }
        });
    }
    else
    {
        OnAction();
    }
  }
}

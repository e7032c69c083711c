/*
 * A URL-button that opens the store review request and then removes its view. While the button
 * exists, ReviewView is marked in AppState.uiViewMode: the bit is set in DoAwake and cleared in
 * DoDestroy, where doneRequestReviewHandler is also called. A touch logs a "touch" event and,
 * directly or after the parental gate, logs "open", plays a click and opens the review.
 */
using System;
using UnityEngine;
using Mage;

[DisallowMultipleComponent]
public class MageReviewButton : BaseOpenUrlButton
{
  public GameObject uiView;

  public Action<MonoBehaviour> doneRequestReviewHandler;

  private void OpenReview()
  {
    ReviewRequestProxy.OpenReview();
    // The view is destroyed one second after the review is opened.
    StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate
    {
      if (uiView != null)
      {
        UnityEngine.Object.Destroy(uiView);
        uiView = null;
      }
    }));
  }

  protected override void DoAwake()
  {
    base.DoAwake();
    AppState.instance.uiViewMode |= MageAppUIViewMode.ReviewView;
  }

  protected override void DoTouch()
  {
    // Once uiView has been destroyed and nulled, further touches do nothing.
    if (uiView == null)
      return;
    uaData["action"] = "touch";
      GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    if (widgetSettings.parentalGate)
    {
      AppState.instance.parentalGateSvc.CreateUIView(delegate
      {
        uaData["action"] = "open";
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
        Mage.MgAudioHelper.Click(1f, null);
        OpenReview();
      });
      return;
    }
    uaData["action"] = "open";
      GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    Mage.MgAudioHelper.Click(1f, null);
    OpenReview();
  }

  protected override void DoDestroy()
  {
    AppState.instance.uiViewMode &= ~MageAppUIViewMode.ReviewView;
    var action = doneRequestReviewHandler;
    if (action != null)
      action(this);
    base.DoDestroy();
  }
}

/*
 * A URL-button that logs a "touch" analytics event and then, directly or once the parental gate is
 * passed, logs an "open" event and opens the review request.
 */
using UnityEngine;
using Mage;

[DisallowMultipleComponent]
public class ReviewButton : BaseOpenUrlButton
{
  protected override void DoTouch()
  {
    // The same uaData dictionary is reused, so its action key is overwritten before each event is
    // tracked.
    uaData["action"] = "touch";
      GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    if (widgetSettings.parentalGate)
    {
      AppState.instance.parentalGateSvc.CreateUIView(delegate
      {
        uaData["action"] = "open";
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
        ReviewRequestProxy.OpenReview();
      });
      return;
    }
    uaData["action"] = "open";
      GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    ReviewRequestProxy.OpenReview();
  }
}

/*
 * Close button for the get-full-version view. A touch logs a close analytics event under the
 * GetFullVersionButton type name and broadcasts mg_gfvCloseUIView, and Escape does the same unless
 * a parental gate is showing.
 */
using UnityEngine;
using U4D;
using FullInspector;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class GFVCloseView : ButtonWidget {
    [InspectorCategory("Action")]
    [InspectorHeader("Закрытие Get Full Version UIView:")]
    [InspectorMargin(16)]
    public bool callUnloadAssets;

    /// <summary>
    /// Touches are also refused while GFVController reports that the view is closing, so repeated
    /// taps do not resend the close.
    /// </summary>
    override protected bool DoBreakTouch() {
        bool lockTouch = base.DoBreakTouch();
        if (!lockTouch) {
            lockTouch = GFVController.instance.isClosingView;
        }
        return lockTouch;
    }

    override protected void DoTouch() {
        if (GFVController.instance.isClosingView) {
            return;
        }
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(
            typeof(GetFullVersionButton).Name,
            new Dictionary<string, object> {
                { "action", "close" },
            }
        );

        Messenger.Broadcast("mg_gfvCloseUIView");
    }

    override protected void DoDestroy() {
        if (callUnloadAssets) {
            Resources.UnloadUnusedAssets();
        }
    }

    void Update() {
        // The parental gate check leaves Escape to the gate's own close handler.
        if (Input.GetKeyUp(KeyCode.Escape) && !AppState.instance.isShowParentalGate) {
            Input.ResetInputAxes();
            Touch();
        }
    }
}

/*
 * Runs a one-shot exit confirmation form. Awake sets the DummyView flag in the global UI view
 * mode, turns touch gestures off and logs an "open" event. SelectAnswer takes a single answer and
 * logs "exit" or "close" under the same analytics key. It then either calls YAdsController.Exit or
 * destroys the form. OnDestroy clears the flag and turns gestures back on, so Awake and OnDestroy
 * must stay paired.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExitFormControllerUni : BaseParentalGateController
{
    private bool _answerDone;

    public void SelectAnswer(ExitFormSelectAnswer.ExitFormAnswerType answer)
    {
        // _answerDone turns every later tap into a no-op, including a second tap in the same
        // frame. _isDestroying is inherited, since this class does not declare it.
        if (_answerDone || _isDestroying)
            return;

        MgAudioHelper.Click();
        // The flag is set before any branch runs, so even the exit path cannot be entered twice.
        _answerDone = true;

        if (answer == ExitFormSelectAnswer.ExitFormAnswerType.ExitGame)
        {
            string name = AnalyticsKey.Create(new RennoviaAnalyticsKey("as", "butExit").SetStore());
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(name, new Dictionary<string, object>
            {
                                {"action",  "exit"}
            });
            YAdsController.Exit();
        }
        else
        {
            string name = AnalyticsKey.Create(new RennoviaAnalyticsKey("as", "butExit").SetStore());
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(name, new Dictionary<string, object>
            {
                                {"action",  "close"}
            });
            // Destroying the object triggers OnDestroy, which removes DummyView and turns gestures
            // back on.
            Destroy(gameObject);
        }
    }

    void Awake()
    {
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= MageAppUIViewMode.DummyView;
        TouchKit.enabledGestureRecognizers(false);
        {
            string name = AnalyticsKey.Create(new RennoviaAnalyticsKey("as", "butExit").SetStore());
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(name, new Dictionary<string, object>
            {
                {"action",  "open"}
            });
        }
    }

    void OnDestroy()
    {
        // Only the DummyView bit is cleared, so mode flags set by other views stay in place.
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.DummyView;
        TouchKit.enabledGestureRecognizers(true);
    }
}

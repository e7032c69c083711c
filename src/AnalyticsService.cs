/*
 * Sends events to Unity Analytics through a global singleton reached as AnalyticsService.instance.
 * Each Track method wraps its payload in a dictionary, mostly under a single "value" key, and
 * passes it to Analytics.CustomEvent under an event name. It then hands the same dictionary to
 * LogAnalytics. The TrackEvent overloads with fewer arguments fill the missing category and
 * sub-category with "Default" and forward to the four-argument form for the same payload type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsService : GlobalSingletonBehaviour<AnalyticsService>
{
    public AnalyticsService ()
    {
    }

    protected override void DoAwake()
    {
    }

    public void SetUserIdentity(string userId)
    {
        // Sets the user id on Unity Analytics without sending a custom event; only LogAnalytics
        // receives the id dictionary.
        Analytics.SetUserId(userId);

        var data = new Dictionary<string, object>()
        {
            { "value", userId },
        };

        LogAnalytics("SetUserIdentity", data);
    }

    public void TrackScreen(string screenName)
    {
        var data = new Dictionary<string, object>()
        {
            { "value", screenName },
        };

        Analytics.CustomEvent("Location", data);
        LogAnalytics("Location", data);
    }

    public void TrackDeeplink(string deeplink)
    {
        var data = new Dictionary<string, object>()
        {
            { "value", deeplink },
        };
        Analytics.CustomEvent("Deeplink", data);
        LogAnalytics("Deeplink", data);
    }

    public void TrackTransaction(string productId, string transactionId, decimal price, string currencyCode)
    {
    }

    public void TrackTransactionError(string productId, string error)
    {
    }

    /// <summary>
    /// e must not be null; StackTrace is null for an exception that was never thrown.
    /// </summary>
    public void TrackException(Exception e)
    {
        var data = new Dictionary<string, object>()
        {
            { "message", e.Message },
            { "type", e.GetType().Name },
            { "stackTrace", e.StackTrace }
        };
        Analytics.CustomEvent("Error", data);
        LogAnalytics("Error", data);
    }

    /// <summary>
    /// Only eventName and args reach CustomEvent. args must be an actual Dictionary&lt;string,
    /// object&gt;, because the cast for LogAnalytics throws InvalidCastException for any other
    /// IDictionary, and that happens only after the event was sent.
    /// </summary>
    public void TrackEvent(string eventCategory, string eventSubCategory, string eventName, IDictionary<string, object> args)
    {
        Analytics.CustomEvent(eventName, args);
        LogAnalytics(eventName, (Dictionary<string, object>)args);
    }

    public void TrackEvent(string eventCategory, string eventName, IDictionary<string, object> args)
    {
        TrackEvent(eventCategory, _defaultSubCategory, eventName, args);
    }

    public void TrackEvent(string eventName, IDictionary<string, object> args)
    {
        TrackEvent(_defaultCategory, _defaultSubCategory, eventName, args);
    }

    public void TrackEvent(string eventCategory, string eventSubCategory, string eventName, string value)
    {
        var data = new Dictionary<string, object>()
        {
            { "value", value }
        };

        Analytics.CustomEvent(eventName, data);
        LogAnalytics(eventName, data);
    }

    public void TrackEvent(string eventCategory, string eventName, string value)
    {
        TrackEvent(eventCategory, _defaultSubCategory, eventName, value);
    }

    public void TrackEvent(string eventName, string value)
    {
        TrackEvent(_defaultCategory, _defaultSubCategory, eventName, value);
    }

    /// <summary>
    /// An int argument binds to these long overloads by implicit widening, and the value is stored
    /// boxed under "value".
    /// </summary>
    public void TrackEvent(string eventCategory, string eventSubCategory, string eventName, long value)
    {
        var data = new Dictionary<string, object>()
        {
            { "value", value }
        };

        Analytics.CustomEvent(eventName, data);
        LogAnalytics(eventName, data);
    }
    public void TrackEvent(string eventCategory, string eventName, long value)
    {
        TrackEvent(eventCategory, _defaultSubCategory, eventName, value);
    }

    public void TrackEvent(string eventName, long value)
    {
        TrackEvent(_defaultCategory, _defaultSubCategory, eventName, value);
    }

    void LogAnalytics(string name, Dictionary<string, object> eventData)
    {
    }

    public void Run()
    {

    }

    /// <summary>
    /// Defaults the shorter overloads supply for category and sub-category.
    /// </summary>
    private string _defaultCategory = "Default";
    private string _defaultSubCategory = "Default";
}

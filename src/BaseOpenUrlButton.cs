/*
 * Base class for buttons that open a URI and log each step to AnalyticsService. Subclasses supply
 * the URI by overriding GetUri. DoAwake builds the shared uaData dictionary and logs "create".
 * DoDestroy and DoTouch reuse that dictionary and overwrite only its "action" entry, with
 * "destroy", "touch" or "open". When a parental gate is set, the "open" event and the URI launch
 * run only inside the gate's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using Mage.Effects;


public class BaseOpenUrlButton : ButtonWidget
{
    [InspectorMargin(16)]
    [InspectorCategory("Action")]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    public bool ignoreLockWidget = false;
    
    
    /// <summary>
    /// Created in DoAwake; DoDestroy and DoTouch write into it by key, so they depend on DoAwake
    /// having run first.
    /// </summary>
    protected Dictionary<string, object> uaData;
    protected string _uaOpenUrlEvent = "BaseOpenUrlButton";

    protected string _fullName = "empty";
    
    
    public BaseOpenUrlButton() : base() {}
    

    public virtual string GetUri() { return string.Empty; }
    
    
    protected override void DoAwake()
    {
        // The event name is the concrete runtime type, so a SupportButton logs under
        // "SupportButton" rather than the base name.
        _uaOpenUrlEvent = GetType().Name;
        _fullName = gameObject.GetFullName();
        uaData = new Dictionary<string, object>()
        {
            {"action", "create"},
            {"sender", _fullName}
        };
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    }
    
    
    protected override void DoDestroy()
    {
        uaData["action"] = "destroy";
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
    }

    
    protected override bool DoBreakTouch()
    {
        // ignoreLockWidget lifts only the global lock. For example, lockWidgets true,
        // ignoreLockWidget true and canExecute true gives false, so the touch goes ahead, but
        // canExecute false still blocks it.
        return (!ignoreLockWidget &&
            GlobalSingletonBehaviour<AppState>.instance.lockWidgets) || 
            !widgetSettings.canExecute; 
    }
    
    
    protected override void DoTouch()
    {
        string uri = GetUri();
        
        // The base GetUri returns empty, so on this class alone a touch logs nothing and opens
        // nothing.
        if(string.IsNullOrEmpty(uri))
            return;
        
        uaData["action"] = "touch";
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
        
        // "touch" is logged on both paths; with the gate, "open" and the launch wait for the
        // callback passed to CreateUIView.
        if(widgetSettings.parentalGate)
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView((p) => 
            {
                uaData["action"] = "open";
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
                MgCommonUtils.OpenUriWithAudit(this, uri);
            });
        else
        {
            uaData["action"] = "open";
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_uaOpenUrlEvent, uaData);
            MgCommonUtils.OpenUriWithAudit(this, uri);
        }
    }
}

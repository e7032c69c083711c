/*
 * Opens a URI chosen for the current platform from an inspector dictionary, with defaultUri as the
 * fallback. The getter fills a null or empty dictionary with ios and android entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using Mage.Effects;


[DisallowMultipleComponent]
public class UriOpenButton : BaseOpenUrlButton
{
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<MageAppPlatform, string> _uri;

    [InspectorOrder(2)]
    [InspectorCategory("Action")]
    [ShowInInspector]
    public Dictionary<MageAppPlatform, string> uri
    {
        get 
        {
            if(_uri == null)
                _uri = new Dictionary<MageAppPlatform, string>();

            // The entries take defaultUri's value at the moment of this call, so a later change to
            // defaultUri does not update them.
            if(_uri.Count < 1)
                _uri = new Dictionary<MageAppPlatform, string>()
                {
                    {MageAppPlatform.ios, defaultUri},
                    {MageAppPlatform.android, defaultUri}
                };
            return _uri; 
        }
        private set {_uri = value;}
    }
    
    [InspectorOrder(1)]
    [InspectorCategory("Action")]
    [InspectorMargin(12)]
    public string defaultUri;
    
    
    public UriOpenButton(): base() {}
    
    
    public override string GetUri()
    {
        // Looks up MgUnityHelper.platform, with defaultUri passed as the fallback.
        return uri.SafeGet(MgUnityHelper.platform, defaultUri);
    }
}

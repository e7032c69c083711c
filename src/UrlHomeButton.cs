/*
 * Opens AppSettings' ui.uriHome through the base flow.
 */
using UnityEngine;
using FullInspector;
using Mage.Effects;


public class UrlHomeButton : BaseOpenUrlButton
{
    public UrlHomeButton() : base() {}
    
    
    public override string GetUri() { return AppSettings.instance.ui.uriHome; }
}

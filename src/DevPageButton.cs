/*
 * Opens the URI given by MgCommonUtils.GetAppsDevUri through the base flow.
 */
using UnityEngine;
using FullInspector;
using Mage.Effects;


public class DevPageButton : BaseOpenUrlButton
{
   public DevPageButton() : base() {}
   
   
   public override string GetUri() { return MgCommonUtils.GetAppsDevUri(); }
}

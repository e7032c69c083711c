/*
 * When touched, the button calls the ads controller's Exit method.
 */
using UnityEngine;
using ADS;

[DisallowMultipleComponent]
public class QuitAppBtn : ButtonWidget
{
protected override void DoTouch(){
YAdsController.Exit();
}
}

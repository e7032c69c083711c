/*
 * A close button for a promo banner copy. On touch it fires beforePrefabCloseEvent and broadcasts
 * the close message. It then releases the parent PromoBannerCopy before running the base close
 * action, and broadcasts the after-close message last.
 */
namespace RENNOVIA.Services.CrossPromotion
{
using UnityEngine;
using FullInspector;

public class CloseUIViewBanner: CloseUIView
{
    private AppState _appState;

    private PromoBannerCopy _ctrlCompContainer;

    /// <summary>
    /// Searches this object and its parents, then caches the result; the search repeats while the
    /// cached value compares equal to null.
    /// </summary>
    private PromoBannerCopy _ctrlComp
    {
        get
        {
            if(_ctrlCompContainer==null)
            {
                _ctrlCompContainer = gameObject.GetComponentInParent<PromoBannerCopy>();
            }
            return _ctrlCompContainer;
        }
    }

    private void OverrideOnAction()
    {
        _ctrlComp.ReleaseCopy();
        OnAction();
    }

    protected override void DoTouch()
    {
         if(beforePrefabCloseEvent!=null) 
         {
            beforePrefabCloseEvent(this);
         }

        Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", UIViewMode);
        OverrideOnAction();
        Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", UIViewMode);
    }
}

}

/*
 * Sizes a default cross-promotion banner to the main camera. Start checks the required links,
 * records the container parent's lossy scale, and computes a scale from orthographic size and
 * aspect while the container is hidden. It then refreshes the lock-screen resizer before showing
 * the container again. Dividing by the parent's lossy scale makes the computed value the
 * container's world scale.
 */
namespace RENNOVIA.Services.CrossPromotion
{
using UnityEngine;
using TMPro;

public class DefaultBannerBehaviour: MonoBehaviour {
    
    private Vector3 _lossyScale;
    private Vector3 _localPos;

    public Transform containerTr;
    public CloseUIView closeComp;
    public AdaptToScreenSize lockScreenResizer;

    public void AdaptToScreenSize() {

        if(!TestObjectLinks()){return;}

        Camera mainCam = Camera.main;
        
        float scale = 1.0f;
        // Portrait uses a reference height of 1024. Example: orthographicSize 512, aspect 0.5
        // gives 0.5 and aspectFactor 0.667 < 0.9; a tablet gets 0.333, anything else 512*0.5/460 ≈
        // 0.557.
        if (mainCam.aspect <= 1.0f)
        {
            scale = mainCam.orthographicSize/1024;
            float aspectFactor = mainCam.aspect/0.75f;
            if(aspectFactor < 0.9f)
            {
                if(CrossUtils.isTablet)
                {
                    scale = scale*aspectFactor;
                }
                else
                {
                    scale = mainCam.orthographicSize*mainCam.aspect/460f;
                }
            }
        }
        else
        {
            // Landscape example: orthographicSize 384, aspect 2 gives 0.5 and aspectFactor ≈ 1.504
            // > 1.1, so a non-tablet gets ≈ 0.752 and a tablet keeps 0.5.
            scale = mainCam.orthographicSize/768;
            float aspectFactor = mainCam.aspect/1.33f;
            if(aspectFactor > 1.1f && !CrossUtils.isTablet)
            {
                scale = scale*aspectFactor;
            }
        }
        
        containerTr.localScale = new Vector3 (scale/_lossyScale.x, scale/_lossyScale.y, 1/_lossyScale.z);
        
        lockScreenResizer.Refresh ();
    }
    /// <summary>
    /// Checks every link and logs each missing one before returning, so a single run reports all of
    /// them.
    /// </summary>
    private bool TestObjectLinks()
    {
        bool result = true;
        if(closeComp == null)
        {
            LogError("No close button component (CloseUIView) assigned! Fix this!");
            result = false;
        }
        if(lockScreenResizer == null)
        {
            LogError("No lock screen resizer component (AdaptToScreenSize) assigned! Fix this!");
            result = false;
        }
        if(containerTr == null)
        {
            LogError("No container object assigned! Fix this!");
            result = false;
        }
        if(Camera.main == null)
        {
            LogError("No Main Camera on this scene! Script needs it!");
            result = false;
        }
        return result;
    }
    private void LogError(params object[] text)
    {
        CrossLogger.LogErrorMsg ("CPDefaultBanner", text);
    }
    
    void Start () {
        if(!TestObjectLinks()){return;}
        closeComp.UIViewMode = MageAppUIViewMode.CrossPromotionView;
        containerTr.gameObject.SetActive (false);
        _localPos = containerTr.localPosition;
        // AdaptToScreenSize divides by this value, so outside callers need Start to have run
        // first; until then it stays zero.
        _lossyScale = containerTr.parent.lossyScale;
        AdaptToScreenSize();
        containerTr.gameObject.SetActive (true);
    }
}

}

using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// A shown copy of a promo icon (PromoIconOriginal.RequestCopy), with its animation.
    /// </summary>
    public class PromoIconCopy : MonoBehaviour
    {
        public string appTag;

        public PromoAnimationBehaviour animationController { get; private set; }

        private void Awake()
        {
            // The copy's settings came with it; the clip references are made for this copy.
            animationController = GetComponent<PromoAnimationBehaviour>();
            if (animationController != null)
            {
                animationController.RefreshSettings();
            }
        }
    }
}

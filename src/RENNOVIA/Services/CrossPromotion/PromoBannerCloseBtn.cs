using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// The close button of a promo banner: placed at the banner's top edge, kept inside the
    /// camera's view.
    /// </summary>
    public class PromoBannerCloseBtn : MonoBehaviour
    {
        /// <summary>
        /// bannerTopY is the world y of the banner's top edge; a height of zero or less means the
        /// banner has no measured size and the button stays where it is.
        /// </summary>
        public void Refresh(float bannerTopY, float bannerHeight)
        {
            if (bannerHeight <= 0f)
            {
                return;
            }
            float halfHeight = 0.5f * CrossUtils.GetRendSize(gameObject, true).y;
            float y = bannerTopY - halfHeight;
            Camera mainCam = Camera.main;
            if (mainCam != null)
            {
                float viewTop = mainCam.transform.position.y + mainCam.orthographicSize;
                y = Mathf.Min(y, viewTop - halfHeight);
            }
            Vector3 pos = transform.position;
            pos.y = y;
            transform.position = pos;
        }
    }
}

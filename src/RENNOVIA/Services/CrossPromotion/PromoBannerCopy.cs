/*
 * Places a cloned promo banner in front of the main camera and starts its animation. Init links
 * the copy to its PromoBannerOriginal, whose size and shifts Refresh reads, and refreshes the
 * child animation's settings. Activate stores the container and tags the app-link button before
 * the first Refresh. Refresh scales and positions the CTRL child to fit the orthographic view,
 * then passes the resulting top edge, height and depth range to the close button. Start begins the
 * child animation sequence.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class PromoBannerCopy : MonoBehaviour
    {
        private PromoBannerOriginal _original;

        private Transform _container;
        /// <summary>
        /// Looked up in the children on first access and cached. A missing component is searched
        /// for again on every access.
        /// </summary>
        private PromoAnimationBehaviour _animationController
        {
            get
            {
                if (__animationController == null)
                    __animationController = this.gameObject.GetComponentInChildren<PromoAnimationBehaviour>();

                return __animationController;
            }
        }
        private PromoAnimationBehaviour __animationController;

        /// <summary>
        /// The original must be set before Refresh, which reads its size and shifts.
        /// </summary>
        public void Init(PromoBannerOriginal comp)
        {
            _original = comp;
            if (_animationController != null)
            {
                _animationController.RefreshSettings();
            }
        }
        public void ReleaseCopy()
        {
            _original.ReleaseCopy();
        }

        public void AdaptToScreenSize()
        {
            Refresh();
        }

        /// <summary>
        /// The container also becomes the banner's parent and supplies its z during Refresh.
        /// </summary>
        public void Activate(string uaEventType, Transform container)
        {
            _container = container;

            OpenAppLinkButton appLink = this.gameObject.GetComponentInChildren<OpenAppLinkButton>();
            if (appLink != null)
            {
                appLink.uaEvent = uaEventType;
                appLink.referalsSource = MageAppReferalsSource.Cross;
            }

            Refresh();
        }

        /// <summary>
        /// Does nothing without a main camera. If CTRL is missing, the close button is still
        /// refreshed, with -1 for top and height and 0 for both depth bounds.
        /// </summary>
        public void Refresh()
        {
            Camera mainCam = Camera.main;
            if (mainCam == null)
                return;

            float bnr_y = -1f;
            float bnr_h = -1f;
            float bnr_zMin = 0f;
            float bnr_zMax = 0f;

            Transform ctrlTr = this.transform.Find("CTRL");
            if (ctrlTr != null)
            {
                Vector3 center3d = mainCam.transform.position;

                // set Z
                float BNR_Z = 0f;
                // Without a container, the banner's z is the camera's z plus the near clip
                // distance plus 15.
                if (_container == null)
                    BNR_Z = center3d.z + mainCam.nearClipPlane + 15;
                else
                {
                    Vector3 containerPos = _container.transform.position;
                    BNR_Z = containerPos.z;
                }
                center3d.z = BNR_Z;

                // full size
                Vector3 fullSize = new Vector3(2 * mainCam.orthographicSize * mainCam.aspect, 2 * mainCam.orthographicSize, 10);
                // fullSize is the orthographic view in world units, with a depth of 10. In
                // landscape, tablets keep 75% of the height and phones lose 0.3 inch. Example with
                // orthographic size 5 (height 10), a 1080 px screen and 400 dpi: 0.3 inch is 120
                // px, and 120 × 10/1080 ≈ 1.11, leaving about 8.89.
                if (mainCam.aspect > 1f)
                {
                    if (CrossUtils.isTablet)
                    {
                        fullSize.y *= 0.75f;
                    }
                    else
                    {
                        float dpi = SysUtilsProxy.dpi;
                        fullSize.y -= 0.3f * dpi * (fullSize.y / Screen.height);
                    }
                }

                // adjust controlling object scale to fit screen
                CrossUtils.SetSize(ctrlTr, _original.size, fullSize);

                // center and top position
                Vector3 scale = ctrlTr.localScale;
                // Half of the original size as scaled by SetSize. The shifts below use the same
                // scale, so they stay proportional to the banner.
                Vector3 hSize = 0.5f * Vector3.Scale(scale, _original.size);

                Vector3 centerShift = Vector3.Scale(_original.centerShift, scale);
                Vector3 extraShift = Vector3.Scale(_original.extraShift, scale);
                Vector3 pos = center3d - (centerShift + extraShift);

                // X fit
                Vector3 topPos = center3d - extraShift;
                Vector3 topLeft = topPos - hSize;            // top left corner
                Vector3 topRight = topPos + hSize;           // top right corner
                // Horizontal clamp. A view 16 wide centred at x 0 gives a right bound of 8, so a
                // top-right x of 9 moves the banner 1 to the left. The left bound is checked only
                // when the right edge fits.
                float maxX = center3d.x + 0.5f * fullSize.x;
                if (topRight.x > maxX)
                {
                    pos.x += maxX - topRight.x;
                }
                else
                {
                    maxX = center3d.x - 0.5f * fullSize.x;
                    if (topLeft.x < maxX)
                    {
                        pos.x += maxX - topLeft.x;
                    }
                }

                this.transform.position = pos;
                // Setting parent this way keeps the world position just assigned.
                this.transform.parent = _container;
                // The fitted banner's top edge, depth range and height, all used for the close
                // button.
                bnr_y = topPos.y + hSize.y;
                bnr_zMin = topPos.z - hSize.z;
                bnr_zMax = topPos.z + hSize.z;
                bnr_h = 2.0f * hSize.y;
            }

            AdaptToScreenSize crossAdapter = this.GetComponentInChildren<AdaptToScreenSize>();
            if (crossAdapter != null)
            {
                crossAdapter.Refresh();
            }

            PromoBannerCloseBtn closeBtn = GetComponentInChildren<PromoBannerCloseBtn>();
            if (closeBtn != null)
            {
                Vector3 pos = closeBtn.transform.parent.position;
                // The button's parent goes one unit past the banner's largest z and the button one
                // unit below its smallest z. The button then gets the top edge and height.
                pos.z = bnr_zMax + 1.0f;
                closeBtn.transform.parent.position = pos;

                pos = closeBtn.transform.position;
                pos.z = bnr_zMin - 1.0f;
                closeBtn.transform.position = pos;

                closeBtn.Refresh(bnr_y, bnr_h);

                // do we have remote test server? mark it if any
                Transform markerTr = this.transform.Find(CrossBundleManager.markerObjName);
                if (markerTr != null)
                {
                    // The marker mirrors the close button across x = 0 and keeps its own z.
                    markerTr.position = new Vector3(-1 * closeBtn.transform.position.x, closeBtn.transform.position.y, markerTr.position.z);
                    markerTr.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// If the animation was never looked up, PlayAnimationSequence refuses, logs an error and
        /// returns false.
        /// </summary>
        private void Start()
        {
            if (_animationController != null)
            {
                _animationController.PlayAnimationSequence();
            }
        }
    }

}//namespace RENNOVIA.Services.CrossPromotion

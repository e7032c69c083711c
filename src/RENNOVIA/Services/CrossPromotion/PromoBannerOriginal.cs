using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Holds one downloaded promo banner (the bundle's prefab, its only child) hidden under the
    /// CrossManager, measures it, and shows one copy of it at a time.
    /// </summary>
    public class PromoBannerOriginal : MonoBehaviour
    {
        private GameObject _prefab;
        private PromoBannerCopy _activeCopy;
        private int _bundleRevision;

        public string appTag { get; set; }

        public int bundleRevision
        {
            set
            {
                _bundleRevision = value;
                if (_prefab != null)
                {
                    _prefab.GetComponent<PromoAnimationBehaviour>().Init(_bundleRevision, false, CPAnimRemoteSettings.bannerSettings);
                }
            }
        }

        /// <summary>
        /// The size of the banner's CTRL at scale one and the shift of its centre from its pivot,
        /// measured when the banner arrives.
        /// </summary>
        public Vector3 size { get; private set; }
        public Vector3 centerShift { get; private set; }

        /// <summary>
        /// A further shift of the banner from the screen's centre, in its own units (none unless set).
        /// </summary>
        public Vector3 extraShift;

        private void Awake()
        {
            _prefab = transform.childCount > 0 ? transform.GetChild(0).gameObject : null;
            if (_prefab == null)
            {
                CrossLogger.LogErrorMsg("PromoBanner", "banner ", gameObject.name, " has no content");
                return;
            }
            _prefab.SafeAddComponent<PromoAnimationBehaviour>().Init(_bundleRevision, false, CPAnimRemoteSettings.bannerSettings);
            Measure();
            _prefab.SetActive(false);
        }

        /// <summary>
        /// A copy of the banner under the UI container, fitted to the screen and playing; null
        /// while another copy is shown.
        /// </summary>
        public PromoBannerCopy ShowInAppBanner()
        {
            if (_prefab == null || _activeCopy != null)
            {
                return null;
            }
            GameObject copyObj = Instantiate(_prefab);
            copyObj.name = _prefab.name;
            // Shown before the copy's parts are looked up, as only active children are found.
            copyObj.SetActive(true);
            _activeCopy = copyObj.AddComponent<PromoBannerCopy>();
            _activeCopy.Init(this);
            _activeCopy.Activate(CPAnalytics.bannerInappEvent, AppState.instance.uiContainer.transform);
            return _activeCopy;
        }

        public void ReleaseCopy()
        {
            _activeCopy = null;
        }

        private void Measure()
        {
            Transform ctrlTr = _prefab.transform.Find("CTRL");
            if (ctrlTr == null)
            {
                return;
            }
            Vector3 scale = ctrlTr.localScale;
            ctrlTr.localScale = Vector3.one;
            Bounds bounds;
            if (CrossUtils.TryGetRendBounds(ctrlTr.gameObject, true, out bounds))
            {
                size = bounds.size;
                centerShift = bounds.center - _prefab.transform.position;
            }
            ctrlTr.localScale = scale;
        }
    }
}

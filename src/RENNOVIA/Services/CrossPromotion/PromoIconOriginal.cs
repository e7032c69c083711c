using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Holds one downloaded promo icon (the bundle's prefab, its only child) hidden under the
    /// CrossManager and hands out shown copies of it. Marked as unused (its language is no longer
    /// current) it gives no more copies and unloads itself after CrossManager.unloadUnusedPromoDelay.
    /// </summary>
    public class PromoIconOriginal : MonoBehaviour
    {
        private string _appTag;
        private MageAppUILang _language;
        private GameObject _prefab;
        private bool _unused;
        private readonly List<PromoIconCopy> _copies = new List<PromoIconCopy>();

        public string appTag { get { return _appTag; } }
        public MageAppUILang language { get { return _language; } }

        public bool isReady { get { return _prefab != null && !_unused; } }

        public void Init(string tag, MageAppUILang lang, int bundleRevision)
        {
            _appTag = tag;
            _language = lang;
            _prefab = transform.childCount > 0 ? transform.GetChild(0).gameObject : null;
            if (_prefab == null)
            {
                CrossLogger.LogErrorMsg("PromoIcon", "icon ", tag, " (", lang, ") has no content");
                return;
            }
            _prefab.SafeAddComponent<PromoAnimationBehaviour>().Init(bundleRevision, true, CPAnimRemoteSettings.iconSettings);
            // The original stays hidden; only its copies are shown.
            _prefab.SetActive(false);
        }

        public PromoIconCopy RequestCopy()
        {
            if (!isReady)
            {
                return null;
            }
            GameObject copyObj = Instantiate(_prefab);
            copyObj.name = _prefab.name;
            PromoIconCopy copy = copyObj.AddComponent<PromoIconCopy>();
            copy.appTag = _appTag;
            copyObj.SetActive(true);
            _copies.Add(copy);
            return copy;
        }

        /// <summary>
        /// Destroys every copy handed out.
        /// </summary>
        public void RemoveCopy()
        {
            foreach (PromoIconCopy copy in _copies)
            {
                if (copy != null)
                {
                    Destroy(copy.gameObject);
                }
            }
            _copies.Clear();
        }

        public void MarkAsUnused()
        {
            if (_unused)
            {
                return;
            }
            _unused = true;
            StartCoroutine(UnloadWhenUnused());
        }

        public void Unload()
        {
            RemoveCopy();
            Destroy(gameObject);
        }

        private IEnumerator UnloadWhenUnused()
        {
            yield return new WaitForSeconds(GlobalSingletonBehaviour<CrossManager>.instance.unloadUnusedPromoDelay);
            Unload();
        }
    }
}

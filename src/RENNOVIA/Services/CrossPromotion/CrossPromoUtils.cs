/*
 * Small helpers for cross-promotion animation. FloatInterval is a serializable min-max range that
 * can yield a random value. PromoAnimationClip drives one named clip on a Unity Animation through
 * coroutines. It checks at construction, and again before each use, that the component and clip
 * exist, and once either is missing every operation becomes a no-op.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    #region primitive types

    [Serializable]
    public struct FloatInterval
    {
        public FloatInterval(float value)
        {
            _min = value;
            _max = value;
        }
        /// <summary>
        /// The arguments are ordered so min never exceeds max; (3, 1) stores [1, 3].
        /// </summary>
        public FloatInterval(float minValue, float maxValue)
        {
            _min = Mathf.Min(minValue, maxValue);
            _max = Mathf.Max(minValue, maxValue);
        }
        public float min { get { return _min; } }
        public float max { get { return _max; } }
        public float GetRandomValue()
        {
            // Unity's float Range includes both ends, so a one-value interval always returns that
            // value.
            return UnityEngine.Random.Range(_min, _max);
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}]", _min, _max);
        }

        [HideInInspector][SerializeField]
        private float _min;
        [HideInInspector][SerializeField]
        private float _max;
    }

    #endregion // primitive types

    public class PromoAnimationClip : IPromoAnimationItem
    {
        private readonly Animation _animation;
        private readonly string _clipName;
        private bool __disabled;

        public PromoAnimationClip(Animation animation, string clipName)
        {
            if (!CheckAnimationAvailability(animation, clipName))
            {
                __disabled = true;
                return;
            }
            _animation = animation;
            _clipName = clipName;
        }
        /// <summary>
        /// Once disabled it stays disabled. While enabled it rechecks on each access, and Unity's
        /// == null also catches an Animation that has been destroyed.
        /// </summary>
        private bool _disabled
        {
            get
            {
                if (!__disabled && !CheckAnimationAvailability(_animation, _clipName))
                {
                    __disabled = true;
                }
                return __disabled;
            }
        }
        public void SetFirstFrame()
        {
            if (_disabled) return;

            CrossUtils.SetFirstFrameOfAnimation(_animation, _clipName);
        }

        public void Stop()
        {
            if (_disabled) return;

            if (_animation.IsPlaying(_clipName))
            {
                // Animation.Stop without a name stops every clip on the component, but it is
                // called only when this clip is playing.
                _animation.Stop();
            }
        }

        public void OnDestroy()
        {
            isPlaying = false;
        }

        public bool isPlaying { get; private set; }

        public float GetClipLength()
        {
            // Returns 0 when the clip is unavailable instead of doing the indexer lookup.
            return _disabled ? 0F : _animation[_clipName].length;
        }

        private bool CheckAnimationAvailability(Animation anim, string clip)
        {
            return anim != null
            && !string.IsNullOrEmpty(clip)
            && anim[clip] != null;
        }

        public IEnumerator SetFirstFrameAsync()
        {
            if (_disabled) yield break;

            CrossUtils.SetFirstFrameOfAnimation(_animation, _clipName);
            yield return new WaitForEndOfFrame();
        }

        public IEnumerator SetLastFrameAsync()
        {
            if (_disabled) yield break;

            CrossUtils.SetLastFrameOfAnimation(_animation, _clipName);
            yield return new WaitForEndOfFrame();
        }

        public IEnumerator PlayAsync()
        {
            if (_disabled) yield break;

            isPlaying = true;
            _animation.Play(_clipName);
            // Waits until no clip on the component is playing or the component is destroyed; apart
            // from this, only OnDestroy clears isPlaying.
            yield return new WaitUntil(() => _animation == null || !_animation.isPlaying);
            isPlaying = false;
        }
    }
}

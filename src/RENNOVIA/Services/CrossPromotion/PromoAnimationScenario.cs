using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// A background made of several clips of the controlling object's Animation. The children of
    /// the reset and play objects name the clips, in order: playing runs the play clips one after
    /// another; the first frame is the first frame of each reset clip.
    /// </summary>
    public class PromoAnimationScenario : IPromoAnimationItem
    {
        private readonly List<PromoAnimationClip> _resetClips;
        private readonly List<PromoAnimationClip> _playClips;
        private PromoAnimationClip _current;

        public PromoAnimationScenario(GameObject ctrl, GameObject reset, GameObject play)
        {
            Animation animation = ctrl.GetComponentInChildren<Animation>();
            _resetClips = GetClips(animation, reset);
            _playClips = GetClips(animation, play);
        }

        public bool isPlaying { get; private set; }

        public IEnumerator PlayAsync()
        {
            isPlaying = true;
            foreach (PromoAnimationClip clip in _playClips)
            {
                _current = clip;
                yield return clip.PlayAsync();
            }
            _current = null;
            isPlaying = false;
        }

        public IEnumerator SetFirstFrameAsync()
        {
            SetFirstFrame();
            yield return new WaitForEndOfFrame();
        }

        public void SetFirstFrame()
        {
            foreach (PromoAnimationClip clip in _resetClips)
            {
                clip.SetFirstFrame();
            }
        }

        public void Stop()
        {
            if (_current != null)
            {
                _current.Stop();
            }
            _current = null;
            isPlaying = false;
        }

        public void OnDestroy()
        {
            foreach (PromoAnimationClip clip in _playClips)
            {
                clip.OnDestroy();
            }
            isPlaying = false;
        }

        private static List<PromoAnimationClip> GetClips(Animation animation, GameObject scenario)
        {
            var clips = new List<PromoAnimationClip>();
            foreach (Transform step in scenario.transform)
            {
                clips.Add(new PromoAnimationClip(animation, step.name));
            }
            return clips;
        }
    }
}

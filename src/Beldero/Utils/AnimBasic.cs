using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// One clip of an object's Animation, played on its own: speed as a multiplier of the clip's own
    /// rate or, in absolute time, as passes per second.
    /// </summary>
    public class AnimBasic
    {
        readonly Animation animation;
        readonly string clip_name;

        AnimBasic(Animation animation, string clip_name)
        {
            this.animation = animation;
            this.clip_name = clip_name;
        }

        /// <summary>
        /// Null when the object has no Animation or it has no clip of that name.
        /// </summary>
        public static AnimBasic Create(GameObject go, string clipName)
        {
            if (go == null)
                return null;
            Animation animation = go.GetComponent<Animation>();
            if (animation == null || animation[clipName] == null)
                return null;
            return new AnimBasic(animation, clipName);
        }

        AnimationState state
        {
            get { return animation[clip_name]; }
        }

        public bool enabled
        {
            get { return animation.enabled; }
            set { animation.enabled = value; }
        }

        public WrapMode wrapMode
        {
            get { return state.wrapMode; }
            set { state.wrapMode = value; }
        }

        public float time
        {
            get { return state.time; }
            set { state.time = value; }
        }

        public float length
        {
            get { return state.length; }
        }

        public Transform transform
        {
            get { return animation.transform; }
        }

        /// <summary>
        /// The Animation still exists, is enabled and its object is active, so it can advance.
        /// </summary>
        public bool isActive
        {
            get { return animation != null && animation.isActiveAndEnabled; }
        }

        public bool isPlaying
        {
            get { return animation != null && animation.IsPlaying(clip_name); }
        }

        public void Stop()
        {
            animation.Stop(clip_name);
        }

        /// <summary>
        /// Plays the clip from its start, or from its end when the speed is negative.
        /// </summary>
        public void Play(float speed, bool absoluteTime)
        {
            AnimationState s = state;
            s.speed = absoluteTime ? speed * s.length : speed;
            animation.Stop(clip_name);
            s.time = s.speed < 0f ? s.length : 0f;
            animation.Play(clip_name);
        }
    }
}

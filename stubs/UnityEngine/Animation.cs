// Stand-in for the Unity engine's legacy Animation (clips "play" for their length on the frame clock), the Animator's
// settings only (nothing is animated through it) and Renderer.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationCullingType { }
    public enum PlayMode { StopSameLayer = 0 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get { return clip.length; } }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { return playing; } set { playing = value; } }
        public float weight { get; set; } = 1f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> _statesMade = new List<AnimationState>();
        [SerializeField] AnimationClip _clip;
        /// <summary>The clips of the component, as Unity keeps them (so copies and prefabs carry them).</summary>
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;
        public AnimationCullingType cullingType;

        public AnimationClip clip { get { return _clip; } set { _clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
        public bool isPlaying { get { return _states.Any(s => s.playing); } }
        public bool IsPlaying(string name) { AnimationState s = GetState(name); return s != null && s.playing; }
        public AnimationState this[string name] { get { return GetState(name); } }
        public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
        AnimationState GetState(string name) { return _states.FirstOrDefault(s => s.name == name); }

        /// <summary>A state for each clip kept (made on first use, for a copy or a loaded prefab).</summary>
        List<AnimationState> _states
        {
            get
            {
                if (_statesMade.Count == 0)
                    foreach (AnimationClip c in m_Animations.Where(c => c != null))
                        _statesMade.Add(new AnimationState { clip = c, name = c.name, wrapMode = c.wrapMode });
                return _statesMade;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
            if (!m_Animations.Contains(clip)) m_Animations = m_Animations.Concat(new[] { clip }).ToArray();
        }

        public bool Play() { return _clip != null && Play(_clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = GetState(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState other in _states) if (other != s) { other.playing = false; }
            if (!s.playing) s.time = s.speed < 0 && s.time <= 0 ? s.length : s.time;
            s.playing = true;
            return true;
        }
        public void Stop() { foreach (AnimationState s in _states) { s.playing = false; s.time = 0; } }
        public void Stop(string name) { AnimationState s = GetState(name); if (s != null) { s.playing = false; s.time = 0; } }
        /// <summary>
        /// Does nothing here; Unity applies the current animation state to the object.
        /// </summary>
        public void Sample() { }

        void OnEnable() { if (playAutomatically && _clip != null && !isPlaying) Play(); }

        void Update()
        {
            foreach (AnimationState s in _states.Where(s => s.playing).ToList())
            {
                s.time += Time.deltaTime * s.speed;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                float len = s.length;
                bool past = s.speed >= 0 ? s.time >= len : s.time <= 0;
                if (!past) continue;
                if (mode == WrapMode.Loop && len > 0) s.time = ((s.time % len) + len) % len;
                else if (mode == WrapMode.PingPong && len > 0) { s.speed = -s.speed; s.time = s.time >= len ? 2 * len - s.time : -s.time; }
                else if (mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, len);
                else { s.playing = false; s.time = 0; }
            }
        }
    }

    public enum AnimatorUpdateMode { }
    public enum AnimatorCullingMode { }
    public class Avatar : Object { }

    public class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool fireEvents { get; set; } = true;
        public Avatar avatar { get; set; }
        public Vector3 bodyPosition { get; set; }
        public Quaternion bodyRotation { get; set; } = Quaternion.identity;
        public Vector3 rootPosition { get; set; }
        public Quaternion rootRotation { get; set; } = Quaternion.identity;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class RuntimeAnimatorController : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Here this only checks enabled and active; in Unity it means some camera renders it.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        [SerializeField] Material m_Material;
        bool _ownMaterial;
        /// <summary>The renderer's own copy of its material, made on first use (a default material if it has none).</summary>
        public Material material
        {
            get { if (!_ownMaterial) { m_Material = m_Material == null ? new Material() : new Material(m_Material); _ownMaterial = true; } return m_Material; }
            set { m_Material = value; _ownMaterial = true; }
        }
        /// <summary>The material as assigned, shared with other renderers (a default material if it has none).</summary>
        public Material sharedMaterial
        {
            get { if (m_Material == null) m_Material = new Material(); return m_Material; }
            set { m_Material = value; _ownMaterial = false; }
        }
        /// <summary>The world-space box the renderer draws in: a point at the object for a renderer of no geometry.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
}

// Stand-in for the Unity engine's Input: the device state the host feeds (mouse position,
// touches by finger id, keys held), read by the game as Unity gives it for one frame: button and key
// edges, touch phases, the default axes and buttons of Unity's input manager.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Stylus = 2 }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
    }

    public static class Input
    {
        /// <summary>Unity's default input manager: the keys behind each axis (negative, positive) and button.</summary>
        static readonly Dictionary<string, KeyCode[]> _negative = new Dictionary<string, KeyCode[]>
        { { "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.A } }, { "Vertical", new[] { KeyCode.DownArrow, KeyCode.S } } };
        static readonly Dictionary<string, KeyCode[]> _positive = new Dictionary<string, KeyCode[]>
        {
            { "Horizontal", new[] { KeyCode.RightArrow, KeyCode.D } }, { "Vertical", new[] { KeyCode.UpArrow, KeyCode.W } },
            { "Submit", new[] { KeyCode.Return } }, { "Cancel", new[] { KeyCode.Escape } }, { "Jump", new[] { KeyCode.Space } },
        };

        // What the host has set; it becomes this frame's input when the frame begins.
        static Vector3 _fedMouse;
        static readonly SortedDictionary<int, Vector2> _fedTouches = new SortedDictionary<int, Vector2>();
        static readonly HashSet<KeyCode> _fedKeys = new HashSet<KeyCode>();

        // This frame's input and the last frame's, for the edges.
        static Vector3 _mouse;
        static HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _lastKeys = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];
        static readonly Dictionary<int, Vector2> _lastTouches = new Dictionary<int, Vector2>();

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>When on (Unity's default), the first touch also shows as the mouse: its position and button 0.</summary>
        public static bool simulateMouseWithTouches { get; set; } = true;

        // The host's side: the state of the device from the next frame on.
        public static void SetMousePosition(Vector3 position) { _fedMouse = position; }
        /// <summary>A finger on the screen at the position (it began if it was not there last frame).</summary>
        public static void SetTouch(int fingerId, Vector2 position) { _fedTouches[fingerId] = position; }
        /// <summary>The finger is lifted: its touch ends at its last position next frame.</summary>
        public static void ReleaseTouch(int fingerId) { _fedTouches.Remove(fingerId); }
        public static void SetKey(KeyCode key, bool held) { if (held) _fedKeys.Add(key); else _fedKeys.Remove(key); }

        /// <summary>Makes what the host fed this frame's input (the frame loop calls it before the frame's scripts).</summary>
        internal static void BeginFrame()
        {
            _mouse = _fedMouse;
            _lastKeys = _keys;
            _keys = new HashSet<KeyCode>(_fedKeys);

            var touches = new List<Touch>();
            foreach (KeyValuePair<int, Vector2> fed in _fedTouches)
            {
                Vector2 last;
                bool held = _lastTouches.TryGetValue(fed.Key, out last);
                TouchPhase phase = !held ? TouchPhase.Began : last != fed.Value ? TouchPhase.Moved : TouchPhase.Stationary;
                touches.Add(NewTouch(fed.Key, fed.Value, phase));
            }
            foreach (KeyValuePair<int, Vector2> gone in _lastTouches.Where(t => !_fedTouches.ContainsKey(t.Key)).OrderBy(t => t.Key))
                touches.Add(NewTouch(gone.Key, gone.Value, TouchPhase.Ended));
            _lastTouches.Clear();
            foreach (KeyValuePair<int, Vector2> fed in _fedTouches) _lastTouches[fed.Key] = fed.Value;
            _touches = touches.OrderBy(t => t.fingerId).ToArray();
        }

        static Touch NewTouch(int id, Vector2 position, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = position, phase = phase, type = TouchType.Direct, pressure = 1f, altitudeAngle = Mathf.PI / 2 };
        }

        /// <summary>Forgets all input, fed and current (a fresh engine).</summary>
        internal static void Reset()
        {
            _fedMouse = _mouse = Vector3.zero;
            _fedTouches.Clear(); _lastTouches.Clear(); _fedKeys.Clear(); _keys.Clear(); _lastKeys.Clear();
            _touches = new Touch[0];
            multiTouchEnabled = simulateMouseWithTouches = true;
        }

        public static Touch[] touches { get { return multiTouchEnabled ? _touches.ToArray() : _touches.Take(1).ToArray(); } }
        public static int touchCount { get { return multiTouchEnabled ? _touches.Length : System.Math.Min(1, _touches.Length); } }
        public static Touch GetTouch(int index) { return touches[index]; }

        static bool SimulatedFrom(Touch[] list, out Touch touch)
        {
            touch = list.FirstOrDefault();
            return simulateMouseWithTouches && list.Length > 0;
        }

        public static Vector3 mousePosition
        {
            get { Touch t; return SimulatedFrom(_touches, out t) ? new Vector3(t.position.x, t.position.y, 0f) : _mouse; }
        }

        public static bool GetMouseButton(int button)
        {
            Touch t;
            return button == 0 && SimulatedFrom(_touches, out t) && t.phase != TouchPhase.Ended;
        }

        public static bool GetMouseButtonDown(int button)
        {
            Touch t;
            return button == 0 && SimulatedFrom(_touches, out t) && t.phase == TouchPhase.Began;
        }

        public static bool GetMouseButtonUp(int button)
        {
            Touch t;
            return button == 0 && SimulatedFrom(_touches, out t) && t.phase == TouchPhase.Ended;
        }

        /// <summary>This frame's key presses and releases are spent: nothing else sees them.</summary>
        public static void ResetInputAxes()
        {
            _lastKeys = new HashSet<KeyCode>(_keys);
        }

        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key) && !_lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !_keys.Contains(key) && _lastKeys.Contains(key); }

        public static bool anyKey { get { return _keys.Count > 0 || Enumerable.Range(0, 3).Any(GetMouseButton); } }

        /// <summary>-1, 0 or 1 from the axis keys held (keys move an axis without smoothing here).</summary>
        public static float GetAxisRaw(string axisName)
        {
            if (!_positive.ContainsKey(axisName)) throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            KeyCode[] negative;
            float value = _positive[axisName].Any(GetKey) ? 1f : 0f;
            if (_negative.TryGetValue(axisName, out negative) && negative.Any(GetKey)) value -= 1f;
            return value;
        }
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static bool GetButtonDown(string buttonName) { return Keys(buttonName).Any(GetKeyDown); }
        /// <summary>A key of the button let go, none held.</summary>
        public static bool GetButtonUp(string buttonName) { return Keys(buttonName).Any(GetKeyUp) && !Keys(buttonName).Any(GetKey); }

        static IEnumerable<KeyCode> Keys(string name)
        {
            if (!_positive.ContainsKey(name)) throw new System.ArgumentException("Input Button " + name + " is not setup.");
            KeyCode[] negative;
            return _negative.TryGetValue(name, out negative) ? _positive[name].Concat(negative) : _positive[name];
        }
    }
}

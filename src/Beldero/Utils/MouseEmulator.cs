using UnityEngine;

namespace Beldero.Utils
{
    public enum MouseButton
    {
        Left = 0,
        Right = 1,
        Middle = 2,
    }

    /// <summary>
    /// The pointer the drawing and the sprite GUI read. While UserInput is on it follows the user (InputMT):
    /// the buttons as held, the position whenever the user's pointer moves or presses. Code (the scenarios) can move it
    /// and press its buttons instead. A button's delta is its edge in this frame: 1 pressed, -1 released.
    /// </summary>
    [MonoBehaviourSingleton(true, true, true)]
    public class MouseEmulator : MonoBehaviourSingleton<MouseEmulator>
    {
        readonly bool[] _held = new bool[3];
        readonly int[] _delta = new int[3];
        Vector3 _position, _userPosition;
        int _frame = -1;

        public bool UserInput { get; set; } = true;

        /// <summary>The pointer in screen pixels.</summary>
        public Vector3 Position
        {
            get
            {
                Refresh();
                return _position;
            }
        }

        void Update()
        {
            Refresh();
        }

        /// <summary>Once a frame, before the first read or write: the edges of the last frame are gone.</summary>
        void Refresh()
        {
            if (_frame == Time.frameCount)
                return;
            _frame = Time.frameCount;
            for (int i = 0; i < _held.Length; i++)
            {
                _delta[i] = 0;
                if (UserInput && InputMT.GetMouseButton(i) != _held[i])
                {
                    _held[i] = !_held[i];
                    _delta[i] = _held[i] ? 1 : -1;
                }
            }
            if (UserInput && (InputMT.mousePosition != _userPosition || _delta[0] > 0))
                _position = _userPosition = InputMT.mousePosition;
        }

        /// <summary>Puts the pointer over a point of the world, as the main camera shows it.</summary>
        public void SetPos(Vector3 worldPosition)
        {
            Refresh();
            _position = Camera.main.WorldToScreenPoint(worldPosition);
            _position.z = 0;
        }

        /// <summary>Holds or frees a button (no edge; SetButtonDelta gives one).</summary>
        public void SetButton(int button, bool pressed)
        {
            Refresh();
            _held[button] = pressed;
        }

        public void SetButtonDelta(int button, int delta)
        {
            Refresh();
            _delta[button] = delta;
        }

        public bool GetButton(MouseButton button)
        {
            Refresh();
            return _held[(int)button];
        }

        public bool GetButtonDown(MouseButton button)
        {
            Refresh();
            return _delta[(int)button] > 0;
        }
    }
}

using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// The sprite GUI: of the widgets under it, the one under the pointer (MouseEmulator) this frame, the
    /// nearest to the camera. A press of the left button on it triggers its reactions (TriggerReaction).
    /// EmulateMouseCollision puts a widget under the pointer for some frames, wherever the pointer is.
    /// </summary>
    public class SpriteGUIController : MonoBehaviourSingleton<SpriteGUIController>
    {
        /// <summary>The camera the widgets are seen through (the main camera if unset).</summary>
        public Camera guiCamera;

        SpriteGUIWidget _underMouse, _emulated;
        int _emulatedFrames;
        int _frame = -1;

        public SpriteGUIWidget WidgetUnderMouse
        {
            get
            {
                Refresh();
                return _underMouse;
            }
        }

        /// <summary>The widget is under the pointer for the rest of this frame and frames - 1 more.</summary>
        public void EmulateMouseCollision(SpriteGUIWidget widget, int frames)
        {
            Refresh();
            _emulated = _underMouse = widget;
            _emulatedFrames = frames;
        }

        void Update()
        {
            Refresh();
        }

        void LateUpdate()
        {
            SpriteGUIWidget widget = WidgetUnderMouse;
            if (widget != null && MonoBehaviourSingleton<MouseEmulator>.Instance.GetButtonDown(MouseButton.Left))
                widget.SendMessage("TriggerReaction", SendMessageOptions.DontRequireReceiver);
        }

        void Refresh()
        {
            if (_frame == Time.frameCount)
                return;
            _frame = Time.frameCount;
            if (_emulatedFrames > 0 && --_emulatedFrames > 0 && _emulated != null)
            {
                _underMouse = _emulated;
                return;
            }

            Camera cam = guiCamera != null ? guiCamera : Camera.main;
            Ray ray = cam.ScreenPointToRay(MonoBehaviourSingleton<MouseEmulator>.Instance.Position);
            float distance = cam.farClipPlane - cam.nearClipPlane;
            float nearest = Mathf.Infinity;
            _underMouse = null;
            foreach (SpriteGUIWidget widget in GetComponentsInChildren<SpriteGUIWidget>())
            {
                float depth = Vector3.Dot(widget.transform.position - cam.transform.position, cam.transform.forward);
                if (depth < nearest && widget.HitBy(ray, distance))
                {
                    nearest = depth;
                    _underMouse = widget;
                }
            }
        }
    }
}

using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// Turns its object to face the pointer (MouseEmulator) while enabled, as a character's eyes follow the
    /// finger; the drawing switches it off on a section being coloured.
    /// </summary>
    public class Looker : MonoBehaviour
    {
        /// <summary>The largest turn, in degrees, either way.</summary>
        public float MaxAngle = 15f;

        void Update()
        {
            if (Camera.main == null) return;
            Vector3 pointer = Camera.main.ScreenToWorldPoint(MouseEmulator.Instance.Position);
            Vector3 d = pointer - transform.position;
            float angle = Mathf.Clamp(Mathf.Atan2(d.y, Mathf.Abs(d.x) + 1f) * Mathf.Rad2Deg, -MaxAngle, MaxAngle);
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        }
    }
}

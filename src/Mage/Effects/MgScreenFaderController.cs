using UnityEngine;

namespace Mage.Effects
{
    /// <summary>
    /// The full-screen fade in front of every view: one overlay kept across scenes whose opacity moves
    /// to black (OutContinued, held until the next run) or back to clear (In) over the given seconds.
    /// </summary>
    public class MgScreenFaderController : MonoBehaviour
    {
        static MgScreenFaderController _instance;

        float _alpha;
        float _target;
        float _speed;

        public static void Run(MageAppFadingMode mode, float seconds)
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("MgScreenFader");
                Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<MgScreenFaderController>();
            }
            _instance._target = mode == MageAppFadingMode.OutContinued ? 1f : 0f;
            _instance._speed = seconds > 0f ? 1f / seconds : float.PositiveInfinity;
        }

        void Update()
        {
            float step = _speed * Time.deltaTime;
            _alpha = _alpha < _target ? Mathf.Min(_alpha + step, _target) : Mathf.Max(_alpha - step, _target);
        }
    }
}

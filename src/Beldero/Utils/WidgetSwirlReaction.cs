using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// A sprite GUI widget's spin when triggered (TouchEffectParameters.SwirlReaction), slowing to a stop:
    /// IsReacting while it spins, ReactionEnded for one frame once it stops.
    /// </summary>
    public class WidgetSwirlReaction : MonoBehaviour
    {
        public TouchEffectParameters touchEffect = new TouchEffectParameters();

        bool _reacting, _ended;
        float _startTime;

        public bool IsReacting { get { return _reacting; } }
        public bool ReactionEnded { get { return _ended; } }

        public void TriggerReaction()
        {
            _reacting = true;
            _startTime = Time.time;
        }

        void Update()
        {
            _ended = false;
            if (!_reacting)
                return;
            Vector3 angles = transform.localEulerAngles;
            _reacting = touchEffect.SwirlReaction((Time.time - _startTime) / touchEffect.duration, ref angles);
            transform.localEulerAngles = angles;
            _ended = !_reacting;
        }
    }
}

using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// A sprite GUI widget's wobble when triggered (TouchEffectParameters.WobbleReaction), around its rest
    /// scale: its scale at Start times ExtraScale. A Locked widget does not wobble.
    /// </summary>
    public class WidgetWobbleReaction : MonoBehaviour
    {
        public TouchEffectParameters touchEffect = new TouchEffectParameters();

        Vector3 _scale;
        bool _reacting;
        float _startTime;

        public Vector2 ExtraScale { get; set; } = Vector2.one;
        public bool Locked { get; set; }

        void Start()
        {
            _scale = transform.localScale;
        }

        public void TriggerReaction()
        {
            if (Locked)
                return;
            _reacting = true;
            _startTime = Time.time;
        }

        void LateUpdate()
        {
            Vector3 scale = Vector3.Scale(_scale, new Vector3(ExtraScale.x, ExtraScale.y, 1f));
            if (_reacting)
                _reacting = touchEffect.WobbleReaction((Time.time - _startTime) / touchEffect.duration, ref scale);
            transform.localScale = scale;
        }
    }
}

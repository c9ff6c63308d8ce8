using UnityEngine;

namespace FX {
    /// <summary>
    /// An effect that plays for _interval seconds on the object it is added to, then removes itself.
    /// </summary>
    public abstract class IntervalEffect : MonoBehaviour {
        protected float _interval = 0.3f;
        private float _startTime;

        /// <summary>
        /// Starts the effect on the target. An effect of the same type already playing there starts
        /// over, so repeated calls do not stack.
        /// </summary>
        public static void Create<T>(GameObject target) where T : IntervalEffect {
            T effect = target.GetComponent<T>();
            if (!effect) {
                effect = target.AddComponent<T>();
                effect.OnCreate();
            }
            effect._startTime = Time.time;
        }

        protected virtual ProgressType GetProgressType() {
            return ProgressType.LINEAR;
        }

        protected virtual void OnCreate() {
        }

        protected abstract void OnUpdate(float progress);

        void Update() {
            float time = Mathf.Min(1f, (Time.time - _startTime) / _interval);
            OnUpdate(GetProgressType() == ProgressType.SWING ? Mathf.Sin(time * Mathf.PI) : time);
            if (time >= 1f)
                Destroy(this);
        }
    }
}

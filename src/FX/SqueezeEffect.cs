using UnityEngine;

namespace FX {
    /// <summary>
    /// The object is pressed down by a fifth and widens a little, then springs back.
    /// </summary>
    public class SqueezeEffect : IntervalEffect {
        private Vector3 _originalScale;

        protected override ProgressType GetProgressType() {
            return ProgressType.SWING;
        }

        protected override void OnCreate() {
            base.OnCreate();
            _originalScale = transform.localScale;
        }

        protected override void OnUpdate(float progress) {
            transform.localScale = Vector3.Scale(_originalScale, new Vector3(1f + 0.1f * progress, 1f - 0.2f * progress, 1f + 0.1f * progress));
        }

        void OnDestroy() {
            transform.localScale = _originalScale;
        }
    }
}

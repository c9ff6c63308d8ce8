/*
 * Pulses an element as feedback for missing resources. Created with a 0.5 second swinging
 * interval, it plays the wrong sound. Each update scales the element and tints its text from white
 * toward red, and the original scale is restored on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FX {
    public class InsufficientResourcesEffect : IntervalEffect {
        private Vector3 _originalScale;
        private float _scaleRatio = 0.15f;
        private Text _text;

        protected override ProgressType GetProgressType() {
            return ProgressType.SWING;
        }

        protected override void OnCreate() {
            base.OnCreate();
            _interval = 0.5f;
            _text = GetComponentInChildren<Text>();
            _originalScale = transform.localScale;
            AudioManager.Play(AudioSound.Wrong);
        }

        protected override void OnUpdate(float progress) {
            // At progress 1 the scale is 1.15 times the original.
            transform.localScale = (1 + (progress * _scaleRatio)) * _originalScale;
            _text.color = Color.Lerp(Color.white, Color.red, progress);
        }

        void OnDestroy() {
            transform.localScale = _originalScale;
        }
    }
}

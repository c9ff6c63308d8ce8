/*
 * Saves the object's scale on creation and sets it to zero, scales it by the linear progress each
 * frame, and puts the saved scale back on destroy.
 */
using UnityEngine;

namespace FX {
    /// <summary>
    /// The object grows from nothing to its size.
    /// </summary>
    public class PopupEffect : IntervalEffect {
        private Vector3 _originalScale;

        protected override void OnCreate() {
            base.OnCreate();
            _originalScale = transform.localScale;
            transform.localScale = Vector3.zero;
        }

        protected override void OnUpdate(float progress) {
            transform.localScale = progress * _originalScale;
        }

        void OnDestroy() {
            // Gives back the full size even if the component is removed before progress reaches 1.
            transform.localScale = _originalScale;
        }
    }
}

/*
 * Drives an enchantment's lifetime through its animator. Moving events and removal become animator
 * triggers, and Update destroys the object once the "End" state is reached.
 */
using UnityEngine;

namespace FX {
    public class AnimatorEnchantment : Enchantment {
        protected Animator _animator;

        public override void OnCreate() {
            _animator = GetComponent<Animator>();
        }
        
        /// <summary>
        /// Removal plays a fade-out instead of Effect's timed destroy. The object is removed later
        /// by Update.
        /// </summary>
        public override void Destroy() {
            _animator.SetTrigger("FadeOut");
        }

        public override void OnStartMoving() {
            _animator.SetTrigger("StartMoving");
        }
        public override void OnEndMoving() {
            _animator.SetTrigger("EndMoving");
        }

        public virtual void Update() {
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("End")) {
                Destroy(gameObject);
            }
        }
    }
}

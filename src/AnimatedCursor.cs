/*
 * Destroys a cursor's game object once its animator's base layer reaches a state named "End".
 * Subclasses must assign _animator before the first Update.
 */
using UnityEngine;

public class AnimatedCursor : MonoBehaviour {
    protected Animator _animator;

    protected void Update() {
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("End")) {
            Destroy(gameObject);
        }
    }
}

/*
 * Builds a target marker on a map field, raised to the field's altitude. Destroy starts the "Hide"
 * animation, and AnimatedCursor removes the object when "End" is reached.
 */
using UnityEngine;

public class TargetCursor : AnimatedCursor {
    public static TargetCursor Create(HexagonController field, Transform parent) {
        GameObject cursorGo = UnityHelper.CreatePrefab("cursors/targetCursor/targetCursorPrefab", parent);
        // A world position is set, so the height is correct whatever the parent is.
        cursorGo.transform.position = field.transform.position + new Vector3(0, field.GetAltitude(), 0);
        TargetCursor cursor = cursorGo.GetComponent<TargetCursor>();
        cursor._animator = cursorGo.GetComponent<Animator>();
        return cursor;
    }

    public void Destroy() {
        _animator.SetTrigger("Hide");
    }
}

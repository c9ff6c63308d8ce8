/*
 * Shows a short-lived marker on a hexagon, raised to its altitude, and plays the wrong sound.
 * AnimatedCursor removes the marker when its animation reaches "End".
 */
using UnityEngine;

public class WrongCursor : AnimatedCursor {
    public static WrongCursor Create(HexagonController hexagon) {
        GameObject cursorGo = UnityHelper.CreatePrefab("cursors/wrongCursor/wrongCursorPrefab", hexagon.transform);
        cursorGo.transform.localPosition = new Vector3(0, hexagon.GetAltitude(), 0);
        WrongCursor cursor = cursorGo.GetComponent<WrongCursor>();
        cursor._animator = cursor.GetComponent<Animator>();
        AudioManager.Play(AudioSound.Wrong);
        return cursor;
    }
}

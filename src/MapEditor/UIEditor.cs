/*
 * An editor input contract that takes world positions and key presses; OnBeginDrag returns a bool,
 * and OnCancel takes a forced flag.
 */
using UnityEngine;

namespace MapEditor
{
    public interface UIEditor
    {
        void OnClick(Vector3 position);
        void OnCancel(bool forced);
        bool OnBeginDrag(Vector3 position);
        void OnDrag(Vector3 position);
        void OnEndDrag(Vector3 position);
        void OnKeyPressed(KeyCode key);
    }
}

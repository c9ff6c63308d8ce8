/*
 * Moves and scales this object to span the target's position and the bounds of every collider on
 * it and its children, recomputed on SetTarget or on Refresh.
 */
using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// A unit box stretched around the selected object's position and colliders.
    /// </summary>
    public class BoundingBoxController : MonoBehaviour
    {
        private GameObject _target;

        public void SetTarget(GameObject target)
        {
            _target = target;
            Refresh();
        }

        public void Refresh()
        {
            if (!_target)
                return;
            // Starting at the position keeps it inside the box, and with no colliders the scale is
            // zero; bounds from (0,0,0) to (2,1,2) give centre (1,0.5,1) and scale (2,1,2).
            Vector3 min = _target.transform.position, max = min;
            foreach (var collider in _target.GetComponentsInChildren<Collider>())
            {
                min = Vector3.Min(min, collider.bounds.min);
                max = Vector3.Max(max, collider.bounds.max);
            }
            transform.position = (min + max) * 0.5f;
            transform.localScale = max - min;
        }
    }
}

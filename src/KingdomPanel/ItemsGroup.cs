/*
 * Vertical drag scrolling for the child named "layout". The drag offset since the press moves the
 * layout up or down, clamped between _minimum and a maximum of 100 set in Start. At the end of a
 * drag, a layout left below zero is snapped back to zero.
 */
using UnityEngine;


namespace KingdomPanel
{
    public class ItemsGroup : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
    {
        public int _minimum = 0;

        private int _maximum = 0;

        public int _spacing = 0;

        private float _startMousePosition = 0.0f;

        private float _startTransformPosition = 0.0f;

        private Transform _layout;

        private void Start()
        {
            _layout = transform.Find("layout").transform;
            _maximum = 100;
        }

        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _startMousePosition = eventData.position.y;
            _startTransformPosition = _layout.localPosition.y;
        }


        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Example: the layout starts at y 20 and the pointer moves down 30 pixels, so y is 30
            // and the target is 20 − 30 = −10, which is then clamped to _minimum.
            float y = _startMousePosition - eventData.position.y;
            float localPosition = Mathf.Clamp(_startTransformPosition - y, _minimum, _maximum);
            _layout.localPosition = new Vector3(_layout.localPosition.x, localPosition, _layout.localPosition.z);
        }


        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (_layout.localPosition.y < 0.0f)
                _layout.localPosition = new Vector3(_layout.localPosition.x, 0.0f, _layout.localPosition.z);
        }
    }
}

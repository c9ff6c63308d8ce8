/*
 * Lets the user scroll a GridLayoutGroup vertically by dragging it. Its local y is clamped between
 * 0 and the amount by which the content overflows the visible height _panelHeight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollableLayout : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    UnityEngine.UI.GridLayoutGroup _layout;

    public float _panelHeight = 870.0f;

    float _startPosition;
    float _maximum;
    bool _isActive;

    void Awake()
    {
        _layout = transform.GetComponent<UnityEngine.UI.GridLayoutGroup>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _startPosition = transform.localPosition.y;
        // Assumes one child per row. Ten children of height 100 with top padding 20 give 1020 -
        // 870 = 150; content that fits gives zero or less, which turns dragging off.
        _maximum = transform.childCount * _layout.cellSize.y + _layout.padding.top - _panelHeight;
        _isActive = _maximum > 0.0f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isActive)
            return;

        // Pointer travel since the press, amplified 1.5 times. Dragging up gives a negative value,
        // which raises the layout.
        float position = (eventData.pressPosition.y - eventData.position.y) * 1.5f;
        position = Mathf.Clamp(_startPosition - position, 0.0f, _maximum);
        transform.localPosition = new Vector3(transform.localPosition.x, position, transform.localPosition.z);
    }

    /// <summary>
    /// Empty, as the interface requires; nothing is settled when the drag ends.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
    }
}

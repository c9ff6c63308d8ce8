/*
 * Sits behind the topmost modal and catches pointer and drag events aimed at the game below. A
 * release closes the top modal through its break path. Events are passed on to the main input only
 * when no blocking modal is open. Presses and releases are ignored during a drag and for a short
 * time after one ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ModalsInputBlocker : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    private MainInputController _input;
    private Modals _modals;
    private float _dragEndTime;
    private bool _isDragging;
    /// <summary>
    /// How long, in seconds, presses and releases are ignored after a drag ends.
    /// </summary>
    private float _interval = 0.1f;

    private void Awake() {
        // The blocker must be a direct child of the Modals object.
        _modals = transform.parent.GetComponent<Modals>();
    }

    private bool IsValid() {
        return _input && !Modals.IsThereBlockingModal();
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Ignores a press during a drag or within 0.1 seconds after one ends, so the end of a drag
        // is not read as a tap.
        if (_isDragging || Time.time < _dragEndTime + _interval) return;
        if (IsValid()) _input.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (_isDragging || Time.time < _dragEndTime + _interval) return;
        // The top modal is broken before the check below, so a modal closed here no longer stops
        // the release from reaching the input.
        _modals.OnBreakModals();
        if (IsValid()) _input.OnPointerUp(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        _isDragging = true;
        if (IsValid()) _input.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData) {
        if (IsValid()) _input.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (IsValid()) _input.OnEndDrag(eventData);
        _isDragging = false;
        // Starts the short ignore window used by the press and release handlers.
        _dragEndTime = Time.time;
    }
}

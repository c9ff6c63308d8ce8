/*
 * Forwards pointer and touch input for the main view to the UIController set through
 * SetUIController; until one is set, nothing is forwarded. Each primary press is timed: a release
 * within 0.3 seconds becomes OnClick, and a longer hold becomes OnClickLong, fired once. Drags are
 * forwarded only between a begin and an end that it accepted, and any drag cancels the pending
 * click. With two fingers it cancels clicks and drags and reports pinch zoom and twist rotation
 * instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainInputController : GuiResolutionController, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public void SetUIController(UIController uiController)
    {
        _uiController = uiController;
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.pointerId > 0)
            return;

        _pointerPressedTime = Time.time;
        _isPointerValid = true;
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId > 0)
            return;

        if (!_isPointerValid)
            return;

        if (Time.time > _pointerPressedTime + 0.3f)
        {
            OnClickLong(eventData.position);
        }
        else
        {
            OnClick(eventData);
        }

        _isPointerValid = false;
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerValid = false;
    }


    private void OnClick(PointerEventData eventData)
    {
        if (eventData.pointerId > 0 || _uiController == null)
            return;

        if (!eventData.dragging)
            _uiController.OnClick(eventData);
    }


    private void OnClickLong(Vector3 position)
    {
		if (_uiController == null)
			return;

		_uiController.OnClickLong(position);
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.pointerId > 0 || _uiController == null)
            return;
        _uiController.OnBeginDrag(eventData);
        // This flag lets OnDrag and OnEndDrag ignore drags whose begin was rejected.
        _isDragging = true;
    }


    public void OnDrag(PointerEventData eventData)
    {
        if (!_isDragging || eventData.pointerId > 0 || _uiController == null)
            return;
        _uiController.OnDrag(eventData);
        // Clearing this means a press that turned into a drag produces neither a click nor a long
        // click.
        _isPointerValid = false;
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        if (_isDragging && _uiController != null)
            _uiController.OnEndDrag(eventData);
        _isDragging = false;
    }


    private void OnUpdate()
    {
        // More than one touch cancels any pending click and ongoing drag, so a gesture is not also
        // read as a click or a pan.
        if (Input.touchCount > 1)
        {
            _isPointerValid = false;
            _isDragging = false;
        }

        if (_uiController != null && Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            _uiController.OnZoom(deltaMagnitudeDiff);

            //
            // Вращение вокруг своей оси.
            //
            var center = (touchZero.position + touchOne.position) * 0.5f;
            var deltaC = (touchZeroPrevPos + touchOnePrevPos) * 0.5f;
            var v1 = (touchZero.position - center).normalized;
            // Each finger direction is measured from its own frame's midpoint, so moving both
            // fingers together does not count as rotation.
            var v2 = (touchZeroPrevPos - deltaC).normalized;
            // The angle is in degrees and positive counterclockwise. For example, the first finger
            // swinging from due right of the midpoint to straight above it gives 90.
            var angle = Vector2.SignedAngle(v2, v1);
            _uiController.OnRotation(angle);
        }
    }


    public void Update()
    {
        if (_uiController == null)
            return;

        // Debug
        if (Input.GetKeyUp(KeyCode.Delete))
        {
            _uiController.OnKeyPressed(KeyCode.Delete);
        }
        // Debug
        if (Input.GetKeyUp(KeyCode.Insert))
        {
            _uiController.OnKeyPressed(KeyCode.Insert);
        }

        // Gestures are handled before the long-click check, so a second finger cancels the press
        // before it can fire as a long click.
        OnUpdate();

        if (_isPointerValid && Time.time > _pointerPressedTime + 0.3f)
        {
            OnClickLong(Input.mousePosition);
            _isPointerValid = false;
        }
    }


    private UIController _uiController;

    private float _pointerPressedTime;

    private bool _isPointerValid;

    private bool _isDragging;
}

/*
 * Keeps an on-screen arrow at the canvas edge that points toward a target while the target is off
 * screen. Each frame, Update projects the target to screen space and centres it on the canvas. It
 * clamps the result inside a safe margin, rotates the pin toward the real position, and toggles
 * the show and hide animations. Clicking moves the camera to the target.
 */
using UnityEngine;

public class DirectionCursor : MonoBehaviour {
    private Animator _animator;
    private Canvas _canvas;
    private Transform _pin;
    private Transform _target;
    private Vector3 _screenOffset;
    private bool _isVisible;

    public void Awake() {
        _animator = GetComponent<Animator>();
        _canvas = transform.GetComponentInParent<Canvas>();
        _pin = transform.Find("pin");
        RectTransform canvasRect = _canvas.GetComponent<RectTransform>();
        // Half the canvas size, used to shift screen coordinates so (0,0) is the canvas centre. It
        // is computed once in Awake.
        _screenOffset = new Vector3(canvasRect.rect.width * 0.5f, canvasRect.rect.height * 0.5f, 0);
    }

    public void SetTarget(Transform target) {
        this._target = target;
    }

    private void Show() {
        _animator.SetTrigger("Show");
        _animator.ResetTrigger("Hide");
        _isVisible = true;
    }

    private void Hide() {
        _animator.SetTrigger("Hide");
        _animator.ResetTrigger("Show");
        _isVisible = false;
    }

    public void OnClick() {
        if (_target) {
            CameraController.GetCamera().Move(_target.position);
        }
    }

    private void Update() {
        if (!_target) {
            if (_isVisible) {
                Hide();
            }
            return;
        }
        // The target point is raised one unit before projection and then re-centred by
        // _screenOffset.
        Vector3 targetPosition = CameraController.GetCamera()._mainCamera.WorldToScreenPoint(_target.transform.position + new Vector3(0, 1, 0)) - _screenOffset;
        targetPosition.z = 0;
        float safeBoundsOffset = _screenOffset.x * 0.1f;
        // For a 1920x1080 canvas the offset is (960,540) and the margin is 96. x is clamped to
        // -864..864 and y to -444..444.
        Vector3 cursorPosition = Vector3.Max(new Vector3(-_screenOffset.x + safeBoundsOffset, -_screenOffset.y + safeBoundsOffset, 0), Vector3.Min(
            new Vector3(_screenOffset.x - safeBoundsOffset, _screenOffset.y - safeBoundsOffset, 0), targetPosition));
        // Dividing by scaleFactor turns screen pixels into canvas local units.
        transform.localPosition = cursorPosition / _canvas.scaleFactor;
        _pin.transform.rotation = Quaternion.FromToRotation(Vector3.up, targetPosition - cursorPosition);

        // The target counts as off screen when either centred coordinate exceeds half the canvas
        // size on that axis.
        bool tooFarAway = _screenOffset.x < Mathf.Abs(targetPosition.x) || _screenOffset.y < Mathf.Abs(targetPosition.y);

        if (!_isVisible && tooFarAway) {
            Show();
        } else if (_isVisible && !tooFarAway) {
            Hide();
        }
    }
}

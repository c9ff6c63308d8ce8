using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Rig of the main camera. Its position is the point of the ground looked at; the camera
/// (_mainCamera, usually a child) looks down on it. Moves glide for _moveTime seconds and zooms
/// between _nearSize and _farSize (the orthographic size) in _zoomTime seconds.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Camera _mainCamera;
    public float _nearSize = 4f;
    public float _farSize = 8f;
    public float _moveTime = 0.5f;
    public float _zoomTime = 0.5f;

    private static CameraController _instance;
    private bool _panning = true;
    private bool _rotation;
    private Vector3 _from, _target;
    private float _moveStart;
    // 0 zoomed in, 1 zoomed out.
    private float _zoom = 1f, _targetZoom = 1f;
    private Vector3 _dragPoint;

    void Awake()
    {
        _instance = this;
        _from = _target = transform.position;
    }

    public static CameraController GetCamera()
    {
        return _instance;
    }

    public void Initialize(bool panning, bool rotation)
    {
        _panning = panning;
        _rotation = rotation;
    }

    public void EnablePanning(bool enable)
    {
        _panning = enable;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = _from = _target = position;
    }

    public void Move(Vector3 position)
    {
        _from = transform.position;
        _target = position;
        _moveStart = Time.time;
    }

    public void ZoomIn()
    {
        _targetZoom = 0f;
    }

    public void ZoomOut()
    {
        _targetZoom = 1f;
    }

    /// <summary>
    /// A pinch: positive values (fingers closing) zoom out, 100 pixels make the whole range.
    /// </summary>
    public void Zoom(float value)
    {
        _targetZoom = _zoom = Mathf.Clamp01(_zoom + value * 0.01f);
    }

    public void Rotate(float angle)
    {
        if (_rotation)
            transform.Rotate(0f, angle, 0f);
    }

    public void OnBeginDrag(Vector2 position)
    {
        _dragPoint = GroundPoint(position);
    }

    /// <summary>
    /// The point of the ground grabbed at the start of the drag stays under the pointer.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (_panning)
            SetPosition(transform.position + _dragPoint - GroundPoint(eventData.position));
    }

    /// <summary>
    /// Puts a post effect on the camera through the static Create(GameObject) every effect has.
    /// </summary>
    public PostFX.Effect AddEffect<T>() where T : PostFX.Effect
    {
        return (PostFX.Effect)typeof(T).GetMethod("Create", new[] { typeof(GameObject) }).Invoke(null, new object[] { _mainCamera.gameObject });
    }

    private Vector3 GroundPoint(Vector2 screenPosition)
    {
        return _mainCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, _mainCamera.transform.position.y));
    }

    void Update()
    {
        if (transform.position != _target)
            transform.position = Vector3.Lerp(_from, _target, Mathf.SmoothStep(0f, 1f, (Time.time - _moveStart) / _moveTime));
        _zoom += Mathf.Clamp(_targetZoom - _zoom, -Time.deltaTime / _zoomTime, Time.deltaTime / _zoomTime);
        _mainCamera.orthographicSize = Mathf.Lerp(_nearSize, _farSize, _zoom);
    }
}

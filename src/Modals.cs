/*
 * Keeps the single container object under which all modal windows live, and an input blocker that
 * sits directly below the topmost window. The static methods reach the container through the
 * instance that registers itself in Awake, so they need that object to exist first. Opening,
 * clearing and breaking a modal all go through here, and each change updates the blocker's
 * visibility and its place among the children.
 */
using UnityEngine; 
using UnityEngine.UI;

public class Modals : MonoBehaviour, IResolutionHandler {
    private static Modals _instance;

    public GameObject _inputBlocker;

    private static Modals GetInstance() {
        return _instance;
    }

    private static void SetInstance(Modals instance) {
        _instance = instance;
    }

    private void Awake() {
        SetInstance(this);
        UpdateChanges();
    }

    public static Canvas GetCanvas() {
        var modals = GetInstance();
        // Returns null until an instance has registered.
        var canvas = modals ? modals.GetComponentInParent<Canvas>() : null;
        return canvas;
    }

    public static void Open(ModalWindow window) {
        var parent = GetInstance();
        // Reparenting makes the window a child, which is what the checks below count.
        window.transform.SetParent(parent.transform);
        window.ResetTransform();
        window.Open();
        // Runs after Open, so the new window counts when the blocker is shown and moved.
        UpdateChanges();
    }

    public static void UpdateChanges() {
        var modals = GetInstance();
        if (modals == null || modals._inputBlocker == null) return;
        var active = IsThereAnyModal();
        modals._inputBlocker.SetActive(active);
        // Moves the blocker just below the last child. With four children it goes to index 2,
        // leaving the top window above it. With one child it goes to index 0.
        modals._inputBlocker.transform.SetSiblingIndex(Mathf.Max(0, modals.transform.childCount - 2));
    }

    public static bool IsThereBlockingModal() {
        var modals = GetInstance();
        foreach (Transform child in modals.transform) {
            var window = child.GetComponent<ModalWindow>();
            // Inactive children and children without a ModalWindow are skipped.
            if (child.gameObject.activeSelf && window != null && window.IsBlocking()) return true;
        }
        return false;
    }

    public static bool IsThereAnyModal() {
        var modals = GetInstance();
        foreach (Transform child in modals.transform) {
            var window = child.GetComponent<ModalWindow>();
            if (child.gameObject.activeSelf && window != null) return true;
        }
        return false;
    }

    /// <summary>
    /// Breaks only the topmost child; nothing happens if that child has no ModalWindow.
    /// </summary>
    private void BreakModals() {
        if (transform.childCount == 0) return;
        var child = transform.GetChild(transform.childCount - 1);
        var modal = child.GetComponent<ModalWindow>();
        if (modal != null) modal.Break();
    }

    public void OnBreakModals() {
        BreakModals();
    }

    public static void ClearModals() {
        var modals = GetInstance();
        // Every child but the input blocker goes. Children are detached first, so childCount drops
        // right away.
        for (var i = modals.transform.childCount - 1; i >= 0; --i) {
            var child = modals.transform.GetChild(i);
            if (child.gameObject == modals._inputBlocker) continue;
            child.SetParent(null);
            Destroy(child.gameObject);
        }
        UpdateChanges();
    }   

    public virtual void OnChangeResolution(Vector2 resolution) {
        GetComponent<RectTransform>().sizeDelta = resolution;
        _inputBlocker.GetComponent<RectTransform>().sizeDelta = resolution;
    }

    public static Vector2 GetAnchoredPosition(Vector3 worldPosition, Vector2 anchor) {
        var canvas = Modals.GetCanvas();
        var scaler = canvas.GetComponent<CanvasScaler>();
        var position = CameraController.GetCamera()._mainCamera.WorldToScreenPoint(worldPosition);
        // Converts to a 0..1 fraction of the canvas, subtracts the anchor, then scales to the
        // reference resolution. For example, x 960 on a 1920-wide canvas gives 0.5, which minus an
        // anchor of 0.5 gives 0. Y 810 of 1080 gives 0.75, which minus 0.5 gives 0.25, or 270 at a
        // reference height of 1080.
        var compensatedPosition = new Vector2(position.x / canvas.pixelRect.width, position.y / canvas.pixelRect.height);
        var delta = compensatedPosition - anchor;
        delta = new Vector2(delta.x * scaler.referenceResolution.x, delta.y * scaler.referenceResolution.y);
        return delta;
    }
}

/*
 * Base class for clickable hint icons, whose shared helper places hints relative to the icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modal
{
    public class HintableItem : MonoBehaviour
    {
        public static Vector2 GetPositionOnCanvas(Transform parent, Vector2 anchor)
        {
            Canvas canvas = parent.GetComponentInParent<Canvas>();
            CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();

            RectTransform rT = parent.GetComponent<RectTransform>();
            Vector2 position = RectTransformUtility.PixelAdjustPoint(parent.position, parent, canvas);
            // Example: an icon at 75% of the canvas width, with anchor 0.5 and reference width
            // 1920, gives 0.25 × 1920 = 480 reference units to the right.
            position = new Vector2(position.x / canvas.pixelRect.width, position.y / canvas.pixelRect.height);

            Vector2 delta = position - anchor;
            delta = new Vector2(delta.x * canvasScaler.referenceResolution.x, delta.y * canvasScaler.referenceResolution.y);
            return delta;
        }
    }
}

// Stand-in for the Unity engine: Canvas (a screen-space overlay the size of the screen) and RectTransformUtility.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
    }

    public static class RectTransformUtility
    {
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) { return point; }
    }
}

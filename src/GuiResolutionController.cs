/*
 * Resizes its own RectTransform to the resolution it is handed.
 */
using UnityEngine;

public class GuiResolutionController : MonoBehaviour, IResolutionHandler
{
    public void OnChangeResolution(Vector2 resolution)
    {
        RectTransform rT = transform as RectTransform;
        rT.sizeDelta = resolution;
    }
}

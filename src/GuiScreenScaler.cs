using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// calculates an adjusted resolution in run-time from the CanvasScaler's referenceResolution and passes it to the handlers
// used when game was originally designed for 16:9 screens, but has to be run on 16:10
public class GuiScreenScaler : MonoBehaviour
{
    public List<GameObject> _handlers;

    /// <summary>
    /// Width stays at 1920 and height grows with the ratio; e.g. reference 1920x1080 on a 1920x1200
    /// screen gives ratio 1200/1080, so height 1200.
    /// </summary>
    void Awake()
    {
        CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
        Vector2 referenceResolution = canvasScaler.referenceResolution;
        int height = Screen.height;
        float aspectRatio = referenceResolution.x / (referenceResolution.y/Screen.height*Screen.width);
        Vector2 adjustedResolution = new Vector2(1920, Mathf.RoundToInt(((1080) * aspectRatio)));

        foreach (GameObject handler in _handlers)
        {
            // Every listed handler must carry an IResolutionHandler component.
            IResolutionHandler handles = handler.GetComponent<IResolutionHandler>();
            handles.OnChangeResolution(adjustedResolution);
        }

	}
}

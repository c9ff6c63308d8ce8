using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the main menu scene: the Canvas first among the roots.
/// </summary>
public static class MainMenuScene
{
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        Engine.RegisterScene("mainMenu", Build);
    }

    static void Build()
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
    }
}

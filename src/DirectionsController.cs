using UnityEngine;

/// <summary>
/// The compass of the world view, shown and hidden with the rest of the player's interface.
/// </summary>
public class DirectionsController : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

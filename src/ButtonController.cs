using UnityEngine;

/// <summary>
/// A button of the player's interface, hidden while the interface is.
/// </summary>
public class ButtonController : MonoBehaviour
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

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the day (round) of the world map.
/// </summary>
public class DatePanelController : MonoBehaviour
{
    public Text _text;

    public void SetRound(int round)
    {
        _text.text = Localization.Get("$DAY") + " " + round;
    }
}

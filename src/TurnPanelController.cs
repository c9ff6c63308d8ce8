/*
 * Shows a waiting message while a non-human player moves, with an animated run of dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnPanelController : PanelController
{
    public Text _text;

    private PlayerController _currentPlayer;

    private float _startTime;

    public void SetPlayer(PlayerController player)
    {
        // With simultaneous turns or a human player, the panel is hidden and the player is not
        // recorded.
        if (player.IsHuman() || GameConfiguration._simultaneousTurns)
        {
            Hide();
            return;
        }
        Show();
        _currentPlayer = player;
        _startTime = Time.time;
    }

    public void Update()
    {
        if (_currentPlayer && IsVisible())
        {
            float steps = (Time.time - _startTime) * 1.5f;
            // Steps advance 1.5 per second and dots is steps mod 3, so 1 to 3 dots are appended in
            // a two-second cycle. At 1.5 seconds, steps is 2.25 and three dots show.
            int dots = (int)steps % 3;
            _text.text = Localization.Get("$GUI_MODAL_PLAYER_MOVING", _currentPlayer);
            for (int i = 0; i <= dots; i++)
            {
                _text.text += ".";
            }
        }
    }
}

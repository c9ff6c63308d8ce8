/*
 * A breakable announcement of the new turn, naming the current player and the round.
 */
using UnityEngine;

public class NewTurnWindow : TextWindow {
    public NewTurnWindow() {
    }

    protected override AudioSound GetOpenSound() {
        return AudioSound.DayStart;
    }

    public static NewTurnWindow Create(WorldUIController ui, Callback callback = null) {
        var modal = UnityHelper.CreatePrefab("gui/modals/newTurnWindowPrefab", null, null);
        var window = modal.GetComponent<NewTurnWindow>();
        window._mainText.text = Localization.Get("$GUI_MODAL_NEW_TURN", ui.CurrentPlayer()) + " " + Localization.Get("$DAY") + " " + ui.GetRound() + ".";
        // The callback is added even when none is given.
        window._callbacks.Add(callback);
        // Only single-player games can dismiss it early.
        window._breakable = GameConfiguration.IsSinglePlayer();
        return window;
    }
}

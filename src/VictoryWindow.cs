/*
 * Victory modal that plays the battle victory sound on open and picks a tutorial, single-player or
 * multiplayer victory text. It also blurs the scene behind it through a camera effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class VictoryWindow : CallbackWindow
{
    protected override AudioSound GetOpenSound()
    {
        return AudioSound.BattleVictory;
    }

    public static VictoryWindow Create(PlayerController player, Callback callback = null)
    {
        VictoryWindow window = UnityHelper.CreatePrefab("gui/modals/victoryWindowPrefab", null, null).GetComponent<VictoryWindow>();

        if (GameConfiguration.IsSinglePlayer())  {
            // The tutorial text takes no player; the other two texts are formatted with the
            // winning player.
            if (GameConfiguration._gameType == GameType.Tutorial)
                window._mainText.text = Localization.Get("$GUI_GAME_VICTORY_TUTORIAL");
            else
                window._mainText.text = Localization.Get("$GUI_GAME_VICTORY_SINGLEPLAYER", player);
        }
        else
            window._mainText.text = Localization.Get("$GUI_GAME_VICTORY_MULTIPLAYER", player);
        window._callbacks.Add(callback);

        return window;
    }

    // overriden
    public override void Open()
    {
        base.Open();

        // blur the world behind the window
        var camera = CameraController.GetCamera();
        // With no camera, the blur is skipped and _blurEffect is null.
        _blurEffect = camera ? camera.AddEffect<PostFX.BlurEffect>() : null;
    }
}

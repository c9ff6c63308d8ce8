/*
 * Shows the current player's mana and maximum mana every frame. When there is no current player,
 * or the player is not human, the texts keep their last values.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResourcesPanel : PanelController
{
    public Text _mana;
    public Text _manaMax;

    public void Update()
    {
        var player = _gui.CurrentPlayer();
        if (player == null || !player.IsHuman())
            return;

        _mana.text = player.GetMana().ToString();
        _manaMax.text = " / " + player.GetManaMax().ToString();
    }
}

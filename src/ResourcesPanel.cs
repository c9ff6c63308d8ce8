/*
 * Resource panel that refreshes gold, mana, maximum mana and spell power every frame for a human
 * current player. It also spawns income messages on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesPanel : PanelController
{
    public Text _gold;
    public Text _mana;
    public Text _manaMax;
    public Text _spellPower;

    public Transform _goldMessages;
    public Transform _manaMessages;

    /// <summary>
    /// The message goes under the mana container for MANA and under the gold container for any
    /// other type. The "textAday" child is hidden for one-off income, and only gold plays the coin
    /// sound.
    /// </summary>
    public GameObject CreateIncomeMessage(ResourceType type, int value, bool isDaily)
    {
        GameObject message = UnityHelper.CreatePrefab("gui/resources/messagePrefab", type == ResourceType.MANA ? _manaMessages : _goldMessages, null);
        if (!isDaily)
            message.transform.Find("textAday").gameObject.SetActive(false);

        if (type == ResourceType.GOLD)
            AudioManager.Play(AudioSound.GoldCoins, null);

        return message;
    }

    public virtual void Update()
    {
        var player = _gui.CurrentPlayer();
        if (player == null || !player.IsHuman())
            return;

        _gold.text = player.GetGold().ToString();
        _mana.text = player.GetMana().ToString();
        _manaMax.text = " / " + player.GetManaMax().ToString();
        // Spell power is shown as a Roman numeral followed by a dot.
        _spellPower.text = UnityHelper.ToRoman(player.GetSpellPower()) + ".";
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icon of an ability in a battle panel; a click selects the ability. A selected item is shown
/// in full colour, others grey.
/// </summary>
public class AbilityItem : MonoBehaviour
{
    public Image _icon;

    GameUIController _gui;
    Ability _ability;

    public static AbilityItem Create(GameUIController gui, Ability ability, Transform parent)
    {
        AbilityItem item = UnityHelper.CreatePrefab("gui/spellPanel/abilityItemPrefab", parent).GetComponent<AbilityItem>();
        item._gui = gui;
        item._ability = ability;
        item._icon.sprite = UnityHelper.LoadSprite("icons/spells/" + ability.Name);
        return item;
    }

    public void Select(bool selected)
    {
        _icon.color = selected ? Color.white : Color.gray;
    }

    public void OnClick()
    {
        _gui.OnSelectAbility(_ability, null);
    }
}

/*
 * Builds an icon for one passive ability on the unit panel, with a turns-left counter for buffs,
 * and opens the ability's hint when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnitEnchantmentItem : MonoBehaviour
{
    private PassiveAbility _ability;

    public Image _icon;

    public Text _text;

    public static UnitEnchantmentItem Create(PassiveAbility ability, Transform parent)
    {
        GameObject gameObject = UnityHelper.CreatePrefab("gui/unitPanel/enchantmentPrefab", parent, null);
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;
        UnitEnchantmentItem item = gameObject.GetComponent<UnitEnchantmentItem>();
        item._ability = ability;
        // Spaces are removed to form the icon path, so an ability named Stone Skin loads
        // icons/abilities/StoneSkin.
        string name = ability.Name.Replace(" ", string.Empty);
        item._icon.sprite = UnityHelper.LoadSprite("icons/abilities/" + name);
        BuffPassive buffPassive = ability as BuffPassive;
        // The counter is switched on only for a buff with more than 0 duration left. Otherwise,
        // the text keeps the prefab's active state.
        if (buffPassive != null && buffPassive.GetDurationLeft() > 0)
        {
            item._text.gameObject.SetActive(true);
            item._text.text = buffPassive.GetDurationLeft().ToString();
        }
        return item;
    }

    public void OnClick()
    {
        Modals.Open(Modal.HintModal.CreateAbility(_ability, _icon.sprite, Modal.HintableItem.GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f))));
    }
}

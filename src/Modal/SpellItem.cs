/*
 * Spawns a spell icon from a prefab under the given parent, loading its sprite by the spell name
 * unchanged, and on click opens a spell hint positioned relative to the icon's centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modal
{
    public class SpellItem : HintableItem
    {
        MagicAbility _spell;
        Image _image;

        public static SpellItem Create(Transform parent, MagicAbility spell)
        {
            SpellItem item = UnityHelper.CreatePrefab("gui/modals/spellItemPrefab", parent).GetComponent<SpellItem>();
            item._spell = spell;

            item._image = item.GetComponent<Image>();
            item._image.sprite = Resources.Load("icons/spells/" + spell.Name, typeof(Sprite)) as Sprite;
            return item;
        }

        public void OnClick()
        {
            Vector2 position = GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
            Modals.Open(SpellHint.Create(_spell, _image.sprite, position));
        }
    }
}

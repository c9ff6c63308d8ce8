/*
 * Spawns an ability icon from a prefab under the given slot and, on click, opens an ability hint
 * modal placed relative to the icon's centre. The sprite is loaded by the ability name with spaces
 * removed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modal
{
    public class AbilityItem : HintableItem
    {
        public GameObject _lock;
        public Text _lockText;

        PassiveAbility _ability;
        Image _image;

        public static AbilityItem Create(Transform slot, PassiveAbility ability, int unlockLevel = 0)
        {
            AbilityItem item = UnityHelper.CreatePrefab("gui/modals/abilityItemPrefab", slot).GetComponent<AbilityItem>();
            item._ability = ability;

            item._image = item.GetComponent<Image>();
            string iconName = ability.Name.Replace(" ", string.Empty);
            item._image.sprite = Resources.Load("icons/abilities/" + iconName, typeof(Sprite)) as Sprite;
            // The lock overlay shows only for an unlock level above zero, so the default of 0
            // means unlocked.
            item._lock.SetActive(unlockLevel > 0);
            item._lockText.text = unlockLevel.ToString();
            return item;
        }

        public void OnClick()
        {
            Vector2 position = GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
            Modals.Open(HintModal.CreateAbility(_ability, _image.sprite, position));
        }
    }
}

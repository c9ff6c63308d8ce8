/*
 * Spawns an icon from a prefab under the given slot that keeps a title, text and sprite, and on
 * click opens a hint modal with them, placed relative to the icon's centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modal
{
    public class AdvancedHintItem : HintableItem
    {
        string _title;
        string _info;
        Image _image;

        public static AdvancedHintItem Create(Transform slot, string title, string info, Sprite sprite)
        {
            AdvancedHintItem item = UnityHelper.CreatePrefab("gui/modals/advancedHintItemPrefab", slot).GetComponent<AdvancedHintItem>();
            item._title = title;
            item._info = info;

            item._image = item.GetComponent<Image>();
            item._image.sprite = sprite;
            return item;
        }

        public void OnClick()
        {
            Vector2 position = GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
            Modals.Open(HintModal.Create(_title, _info, _image.sprite, position));
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace UnitsEditor
{
    public class AnimationItemPrefab : MonoBehaviour
    {
        public Button _button;
        public Text _label;
        public Image _iconValid;

        private AnimationClip _clip;
        private AnimationDropdown _dropdown;

        public AnimationClip GetClip()
        {
            return _clip;
        }

        /// <summary>
        /// Adds one row for an animation clip under the dropdown's item container; selecting the
        /// row passes the clip back to the dropdown.
        /// </summary>
        public static AnimationItemPrefab Create(AnimationDropdown dropdown, AnimationClip clip)
        {
            GameObject itemPrefab = UnityHelper.CreatePrefab("_unitsEditor/animationItemPrefab", dropdown._items, clip.name);
            itemPrefab.transform.localPosition = Vector3.zero;
            itemPrefab.transform.localScale = Vector3.one;

            AnimationItemPrefab items = itemPrefab.GetComponent<AnimationItemPrefab>();
            items._dropdown = dropdown;
            items._clip = clip;
            // Valid icon starts white for every item.
            items._iconValid.color = Color.white;
            items._label.text = clip.name;

            return items;
        }

        public void OnSelect()
        {
            _dropdown.OnSelectClip(_clip);
        }
    }
}

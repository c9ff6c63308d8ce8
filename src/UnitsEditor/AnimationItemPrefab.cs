/*
 * List entry for one animation clip in the dropdown: created under the dropdown's items container,
 * named and labelled after the clip, and forwarding its clip back to the dropdown when selected.
 */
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

        public static AnimationItemPrefab Create(AnimationDropdown dropdown, AnimationClip clip)
        {
            GameObject itemObject = UnityHelper.CreatePrefab("_unitsEditor/animationItemPrefab", dropdown._items, clip.name);
            itemObject.transform.localPosition = Vector3.zero;
            itemObject.transform.localScale = Vector3.one;

            AnimationItemPrefab item = itemObject.GetComponent<AnimationItemPrefab>();
            item._dropdown = dropdown;
            item._clip = clip;
            item._iconValid.color = Color.white;
            item._label.text = clip.name;

            return item;
        }

        public void OnSelect()
        {
            // The dropdown decides what selecting a clip does; the item only passes its clip
            // along.
            _dropdown.OnSelectClip(_clip);
        }
    }
}

/*
 * The base class for clickable palette slots, which have three visual states: none, hover and
 * selected. Each state is shown through the alpha of the slot's Image. Pointer events are ignored
 * until a subclass sets _item. Clicking an unselected slot passes the slot's sibling index to
 * SelectItem and then marks the slot selected. Clicking a selected slot passes -1 instead and
 * leaves any state change to the subclass.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MapEditor
{
    public class SlotController : MonoBehaviour,
        IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /**************
         * Variables:
         *************/
        protected UIState _state;
        protected GameObject _item;
        protected Image _image;

        /**************
         * Public:
         *************/
        protected virtual void Awake()
        {
            _state = UIState.NONE;
            _image = gameObject.GetComponent<Image>();
        }

        protected virtual void SetStateImage(UIState state)
        {
            switch (state)
            {
                case UIState.SELECTED: _image.color = new Color(1f, 1f, 1f, 0.8f); break;
                case UIState.HOVER: _image.color = new Color(1f, 1f, 1f, 0.25f); break;
                default: _image.color = new Color(1f, 1f, 1f, 0f); break;
            }
        }

        public bool IsSelected()
        {
            return _state == UIState.SELECTED;
        }

        public void SetState(UIState state)
        {
            // An inactive slot keeps its old state, and its image is left untouched.
            if (!gameObject.activeSelf)
                return;

            _state = state;
            SetStateImage(_state);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_item == null)
                return;

            if (_state == UIState.SELECTED)
            {
                SelectItem(-1);
            }
            else
            {
                // SelectItem runs before the state is set. Because of that order, a subclass that
                // resets every slot inside SelectItem does not undo this slot's selection.
                SelectItem(transform.GetSiblingIndex());
                SetState(UIState.SELECTED);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_item == null)
                return;

            if (_state != UIState.SELECTED)
                SetState(UIState.HOVER);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_item == null)
                return;

            if (_state != UIState.SELECTED)
                SetState(UIState.NONE);
        }

        protected virtual void SelectItem(int index) { }
    }
}

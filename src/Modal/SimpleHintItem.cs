/*
 * On pointer click, localizes the _hintText key and opens a simple hint positioned relative to the
 * item's centre.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Modal
{
    public class SimpleHintItem : HintableItem, IPointerClickHandler
    {
        public string _hintText;

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            Vector2 position = GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
            Modals.Open(SimpleHint.Create(Localization.Get(_hintText), position));
        }
    }
}

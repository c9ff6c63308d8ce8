using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ArmyPanel
{
    /// <summary>
    /// A unit stack in an army slot. A tap goes to the adapter, a press held 0.3 s opens the unit's
    /// stats, and only items given raycast targets can be dragged.
    /// </summary>
    public class UnitItem : DragAndDrop.Item, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public Image _icon;
        public Text _count;

        private ArmyController.ArmyUnit _unit;
        private ArmyAdapter _adapter;
        private IRayCastTargets _targets;
        private bool _enableActivation;
        private bool _pointerValid;

        public static UnitItem Create(ArmyController.ArmyUnit unit, Transform slot, ArmyAdapter adapter, bool enableActivation)
        {
            UnitItem item = UnityHelper.CreatePrefab("gui/armyPanel/unitItemPrefab", slot).GetComponent<UnitItem>();
            item._unit = unit;
            item._adapter = adapter;
            item._enableActivation = enableActivation;
            item._icon.sprite = UnityHelper.LoadSprite("icons/units/" + unit._desc.Name);
            return item;
        }

        public ArmyController.ArmyUnit GetUnit() { return _unit; }

        public void SetRaycastTargets(IRayCastTargets targets) { _targets = targets; }

        /// <summary>
        /// Counts change on merges and activation on taps, so both are read every frame; with
        /// activation enabled an inactive unit is greyed.
        /// </summary>
        private void Update()
        {
            int count = _unit._desc.GetCount();
            _count.gameObject.SetActive(count > 1);
            _count.text = count.ToString();
            _icon.color = !_enableActivation || _unit._isActive ? Color.white : Color.gray;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerValid = true;
            Invoke("OnLongClick", 0.3f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_pointerValid) return;
            OnPointerExit(eventData);
            _adapter.ClickItem(_unit);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _pointerValid = false;
            CancelInvoke("OnLongClick");
        }

        private void OnLongClick()
        {
            _pointerValid = false;
            _adapter.OnLongClick(this);
        }

        /// <summary>
        /// The slots take drops only while a unit is dragged.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (_targets == null) return;
            OnPointerExit(eventData);
            _targets.SetRaycastTargets(true);
            base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            if (_targets != null) _targets.SetRaycastTargets(false);
        }
    }
}

/*
 * Shows an army's units in this object's child slots and writes slot edits back to that army.
 * UpdateArmy must run before SetUnit, because SetUnit works on the army that UpdateArmy stores.
 */
using UnityEngine;

namespace MapEditor
{
    public class ArmySelectionController : MonoBehaviour
    {
        /**************
         * Variables:
         *************/
        private ArmyController _army;

        /**************
         * Public:
         *************/
        public void UpdateArmy(ArmyController army)
        {
            // An army with no unit list is ignored, so the previously stored army stays in place.
            if (army.GetUnits() == null)
                return;
            _army = army;
            for (int i = 0; i < ArmyController.MaxUnitCount; ++i)
            {
                // Child i is expected to carry a UnitSelectionController and stands for unit index
                // i, up to MaxUnitCount children.
                var slot = transform.GetChild(i);
                var selection = slot.GetComponent<UnitSelectionController>();
                var stats = _army.GetUnit(i);
                selection.UpdateUnit(stats);
            }
        }

        public void SetUnit(UnitStats unit, int index)
        {
            if (unit == null)
                _army.RemoveUnit(index);
            else
                _army.SetUnit(new ArmyController.ArmyUnit(unit, true), index);
            _army.UpdateModel();
        }
    }
}

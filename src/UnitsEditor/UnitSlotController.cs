/*
 * Clickable slot for one unit in the units panel. It is created under the panel's units folder
 * with the unit's icon and name, and a click passes the unit name back to the panel.
 */
using UnitsEditor;
using UnityEngine;
using UnityEngine.UI;

namespace UnitsEditor
{
    public class UnitSlotController : MonoBehaviour
    {
        public Image _icon;
        public Image _iconValid;
        public Text _label;

        private string _unitName;
        private UnitsPanelController _panel;

        public static UnitSlotController Create(UnitsPanelController panel, string name)
        {
            GameObject unitSlot = UnityHelper.CreatePrefab("_unitsEditor/unitSlotPrefab", panel._unitsFolder, name);
            unitSlot.transform.localPosition = Vector3.zero;
            unitSlot.transform.localScale = Vector3.one;

            UnitSlotController controller = unitSlot.GetComponent<UnitSlotController>();
            controller._panel = panel;
            controller._unitName = name;
            // The icon sprite is loaded from images/units/ using the unit name as the file name.
            controller._icon.sprite = UnityHelper.LoadSprite("images/units/" + name);
            controller._iconValid.color = Color.white;
            controller._label.text = name;

            return controller;
        }

        public void OnClick()
        {
            // The panel adds the current faction before asking the editor to show this unit.
            _panel.OnSelectUnit(_unitName);
        }
    }
}

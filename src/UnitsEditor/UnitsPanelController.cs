/*
 * Faction picker and unit list. Changing faction highlights the matching button, clears the list,
 * and builds one slot for each unit and then each hero of that faction. A selected slot name is
 * passed to the editor together with the current faction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnitsEditor
{
    public class UnitsPanelController : MonoBehaviour
    {
        public Transform _unitsFolder;
        public List<Button> _factionButtons;

        public EditorController _editor;

        public Color _selectedColor;
        public Color _unselectedColor;

        private Faction.Enum _faction;

        public void OnChangeFaction(int faction)
        {
            // Repeating the current faction does nothing; since _faction starts at its default
            // value, a first call with 0 also returns here.
            if ((int) _faction == faction)
            {
                return;
            }

            _faction = (Faction.Enum) faction;

            for (var i = 0; i < _factionButtons.Count; i++)
            {
                var button = _factionButtons[i];
                if (button != null)
                {
                    // Buttons are matched by list index, so button i stands for faction value i.
                    button.image.color = i == faction ? _selectedColor : _unselectedColor;
                }
            }

            // Existing slots are removed first so the list holds only the new faction's units.
            UnityHelper.DestroyChildren(_unitsFolder);

            List<string> units = UnitStatsProvider.GetUnitNamesList(new Faction(_faction), 0);
            foreach (string name in units)
            {
                UnitSlotController.Create(this, name);
            }
            List<string> heroes = UnitStatsProvider.GetHeroNamesList(new Faction(_faction));
            foreach (string name in heroes)
            {
                UnitSlotController.Create(this, name);
            }
        }

        public void OnSelectUnit(string name)
        {
            _editor.SelectUnit(_faction, name);
        }
    }
}

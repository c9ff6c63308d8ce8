/*
 * The town panel of the inspector, which shows and edits an EditorTown's faction and status.
 * UpdateTown stores the town and selects the matching options. The listeners are already live at
 * that point, so a changed selection calls back and writes the value into the town again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    public class TownSelectionController : MonoBehaviour
    {
        /**************
         * Variables:
         *************/
        private EditorTown _town;

        public Dropdown _factionDropdown;
        public Dropdown _statusDropdown;

        /**************
         * Public:
         *************/
        private void Awake()
        {
            _factionDropdown.onValueChanged.AddListener((int _) => { OnFactionChanged(_factionDropdown); });
            _statusDropdown.onValueChanged.AddListener((int _) => { OnStatusChanged(_statusDropdown); });
        }

        public void OnFactionChanged(Dropdown dropdown)
        {
            // The option text is stored with its first character lowered. UpdateTown matches
            // ignoring case, so the stored value still finds its option.
            _town._editorFaction = UnityHelper.MakeLowerFirstChar(dropdown.options[dropdown.value].text);
        }

        public void OnStatusChanged(Dropdown dropdown)
        {
            _town.SetStatus(dropdown.value);
        }

        public void UpdateTown(EditorTown town)
        {
            _town = town;

            int i = 0;
            foreach (var faction in _factionDropdown.options)
            {
                if (string.Equals(faction.text, _town._editorFaction, System.StringComparison.OrdinalIgnoreCase))
                    _factionDropdown.value = i;
                ++i;
            }

            _statusDropdown.value = (int)_town.GetStatus();
        }
    }
}

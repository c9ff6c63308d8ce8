/*
 * One army slot's unit editor, built from three chained dropdowns: faction, unit type and level.
 * Faction option 0 means an empty slot. Any other faction fills the type list with random and
 * randomHero, followed by that faction's units and heroes. The level dropdown is shown only for
 * random. Each user change builds a new UnitStats and hands it to the army selector at this slot's
 * sibling index. UpdateUnit runs the same chain with _disableCallbacks set, which stops the type
 * and level handlers from creating units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    public class UnitSelectionController : MonoBehaviour
    {
        /**************
         * Variables:
         *************/
        public ArmySelectionController _armySelection;

        public Dropdown _faction;
        public Dropdown _name;
        public Dropdown _level;

        private UnitStats _unit;
        private bool _disableCallbacks;

        /**************
         * Public:
         *************/
        private void Start()
        {
            _faction.onValueChanged.AddListener((int _) => { OnFactionDropDownChange(); });
            _name.onValueChanged.AddListener((int _) => { OnTypeDropDownChange(); });
            _level.onValueChanged.AddListener((int _) => { OnLevelDropDownChange(); });

            _disableCallbacks = false;
        }

        public void UpdateUnit(UnitStats unit)
        {
            _unit = unit;
            // Showing the army's unit must not write a fresh unit back into the army.
            _disableCallbacks = true;

            string type = _unit != null ? _unit.Name : string.Empty;

            // An unknown faction, or a missing unit, maps to option 0, the empty slot.
            int faction_index = _unit != null ? GetDropdownFactionIndex(_unit.UnitFaction) : 0;
            // Changing the value also fires the listener, so the faction handler can run twice.
            // The explicit call below covers the case where the value is unchanged.
            if (faction_index != _faction.value)
                _faction.value = faction_index;

            OnFactionDropDownChange();

            // Type and level are restored only for a real faction. With option 0, the handler has
            // already hidden them and removed the army's unit.
            if (faction_index > 0)
            {
                int type_index = _unit != null ? GetTypeDropdownIndex(type) : 0;
                if (type_index != _name.value)
                {
                    _name.value = type_index;
                }
                OnTypeDropDownChange();
            }
            _disableCallbacks = false;
        }

        private int GetDropdownFactionIndex(string raceName)
        {
            foreach (var raceOption in _faction.options)
            {
                if (string.Equals(raceOption.text, raceName, System.StringComparison.OrdinalIgnoreCase))
                    return _faction.options.IndexOf(raceOption);
            }
            return 0;
        }

        private void OnFactionDropDownChange()
        {
            if (_faction.value == 0)
            {
                _name.gameObject.SetActive(false);
                _level.gameObject.SetActive(false);

                // This removal runs even while callbacks are disabled, so showing an empty slot
                // also clears that slot in the army.
                _armySelection.SetUnit(null, transform.GetSiblingIndex());
            }
            else
            {
                _name.gameObject.SetActive(true);
                _name.options.Clear();

                _name.options.Add(new Dropdown.OptionData() { text = "random" });
                _name.options.Add(new Dropdown.OptionData() { text = "randomHero" });
                var race = _faction.options[_faction.value].text;

                if (race != "Random" && race != "ByPlayer")
                {
                    var faction = new Faction(race);
                    List<string> names = UnitStatsProvider.GetUnitNamesList(faction, 0);
                    foreach (var name in names)
                        _name.options.Add(new Dropdown.OptionData() { text = name });

                    List<string> heroes = UnitStatsProvider.GetHeroNamesList(faction);
                    foreach (var hero in heroes)
                        _name.options.Add(new Dropdown.OptionData() { text = hero });
                }

                // Resetting the value to 0 fires the type handler through its listener. When the
                // value is already 0 nothing fires, so the handler is called directly instead.
                if (_name.value == 0)
                {
                    OnTypeDropDownChange();
                }
                else
                {
                    _name.value = 0;
                }
            }
        }

        private int GetTypeDropdownIndex(string type)
        {
            foreach (var option in _name.options)
            {
                if (option.text == type)
                    return _name.options.IndexOf(option);
            }
            return 0;
        }

        private string GetTypeDropdown(int value)
        {
            // GetRange throws if the value lies outside the option list.
            return _name.options.GetRange(value, 1)[0].text;
        }

        private int GetLevelDropdownIndex(string level)
        {
            int index = 0;
            // The last character is read as the level: randomLevel3 gives 3. The name random ends
            // in a letter, and TryParse sets its out value to 0 on failure, so random gives 0.
            int.TryParse(level.Substring(level.Length - 1), out index);
            return index;
        }

        private void OnTypeDropDownChange()
        {
            int level = 0;

            var name = GetTypeDropdown(_name.value);
            if (name == "random")
            {
                // While a unit is being shown, its name supplies the level. When the user picks
                // random, _unit still holds the last unit, so a previous randomLevel2 keeps level
                // 2.
                level = GetLevelDropdownIndex(_unit != null ? _unit.Name : name);
                if (level == _level.value)
                    OnLevelDropDownChange();
                else
                    _level.value = level;

                _level.gameObject.SetActive(true);
            }
            else
            {
                _level.gameObject.SetActive(false);
            }

            if (_disableCallbacks)
                return;

            var faction = UnityHelper.MakeLowerFirstChar(_faction.options[_faction.value].text);
            _unit = CreateUnit(faction, name, level);
            _armySelection.SetUnit(_unit, transform.GetSiblingIndex());
        }

        private void OnLevelDropDownChange()
        {
            if (_disableCallbacks)
                return;

            var faction = UnityHelper.MakeLowerFirstChar(_faction.options[_faction.value].text);
            // A level change always rebuilds a random unit, since the level dropdown is visible
            // only for random.
            _unit = CreateUnit(faction, "random", _level.value);
            _armySelection.SetUnit(_unit, transform.GetSiblingIndex());
        }

        private static UnitStats CreateUnit(string faction, string type, int unitLevel = 0)
        {
            // Level 0 keeps the plain random type, while level 2 becomes randomLevel2.
            if (type == "random" && unitLevel > 0)
                type = "randomLevel" + unitLevel.ToString();
            return UnitStats.Create(faction, type, 1);
        }
    }
}

/*
 * Builds and drives one player's row in the map-info player list. Create instantiates the row
 * prefab and fills its name field, color swatch and faction dropdown. It then selects the player's
 * current faction and wires the dropdown and the name field to write back into the player. Start
 * later hooks up the remove button and sets the label. Removing a player asks the map info to drop
 * that player, then destroys the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    public class PlayerSlotController : MonoBehaviour
    {
        /**************
         * Variables:
         *************/
        private MapInfoController _mapInfo;
        private PlayerController _player;
        private string _name;

        public Button _removeButton;
        public Text _text;
        public Image _color;
        public InputField _inputField;
        public Dropdown _factionDropdown;

        /**************
         * Public:
         *************/
        public static PlayerSlotController Create(
            Transform parent, PlayerController player, MapInfoController mapInfo)
        {
            var slotObject = UnityHelper.CreatePrefab("mapEditor/playerPrefab", parent, player.name);
            slotObject.transform.localScale = new Vector3(1, 1, 1);
            var slot = slotObject.GetComponent<PlayerSlotController>();
            slot._mapInfo = mapInfo;
            // The label number is the parent's child count minus 2, read at this point. With 3
            // children under the parent, the row is labeled player1.
            slot._name = "player" + (parent.childCount - 2).ToString();
            slot._player = player;
            slot._inputField.text = player.name;
            slot._color.color = player.GetColor();

            slot._factionDropdown.ClearOptions();
            // Option 0 is the random faction. Every enum value follows it, except HUMANS and the
            // value 0.
            slot._factionDropdown.options.Add(new Dropdown.OptionData() { text = new RandomFaction().GetName() });
            foreach (Faction.Enum entry in Enum.GetValues(typeof(Faction.Enum)))
            {
                if (entry == Faction.Enum.HUMANS || (int)entry == 0)
                    continue;
                var faction = new Faction(entry);
                slot._factionDropdown.options.Add(new Dropdown.OptionData() { text = faction.GetName() });
            }

            // There is no break, so if several options carry the player's faction name, the last
            // one wins. If none matches, the dropdown keeps its current value.
            for (int i = 0; i < slot._factionDropdown.options.Count; ++i)
            {
                if (slot._factionDropdown.options[i].text == player.GetFaction().GetName())
                    slot._factionDropdown.value = i;
            }

            slot._factionDropdown.RefreshShownValue();
            // Both listeners are added after the initial value is set, so selecting the player's
            // own faction above does not write a faction back into the player.
            slot._factionDropdown.onValueChanged.AddListener((int _) => { slot.OnFactionChanged(); });
            slot._inputField.onEndEdit.AddListener((string name) => { player.name = name; });

            return slot;
        }

        private void Start()
        {
            _removeButton.onClick.AddListener(() => { OnRemoveButtonClicked(_removeButton); });
            _text.text = _name;
        }

        private void OnFactionChanged()
        {
            string faction = _factionDropdown.options[_factionDropdown.value].text;
            _player._faction = RandomFaction.Create(faction);
        }

        private void OnRemoveButtonClicked(Button button)
        {
            if (_player)
            {
                _mapInfo.OnRemovePlayer(_player);
                Destroy(gameObject);
            }
        }
    }
}

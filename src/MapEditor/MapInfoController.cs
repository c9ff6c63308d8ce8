using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    /// <summary>
    /// The map-info dialog: the map name, the size buttons that make a new world map and a slot
    /// for each player but the independents.
    /// </summary>
    public class MapInfoController : MonoBehaviour
    {
        public EditorController _editor;
        public InputField _mapName;
        /// <summary>
        /// Holds two fixed children (title and add button) before the slots, as
        /// PlayerSlotController numbers its label.
        /// </summary>
        public Transform _playerSlots;

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public string GetMapName()
        {
            return _mapName.text;
        }

        public void SetMapName(string name)
        {
            _mapName.text = name;
        }

        /// <summary>
        /// Size buttons pass a WorldMapSize.Enum: 0 S, 1 M, 2 L, 3 XL.
        /// </summary>
        public void OnCreateWorldMap(int size)
        {
            _editor.CreateWorldMap((WorldMapSize.Enum)size);
        }

        /// <summary>
        /// The index (id and colour) is the lowest id no player has; the independents' is 0.
        /// </summary>
        public void OnAddPlayer()
        {
            int id = 0;
            while (_editor._players.GetPlayer(1 << id) != null)
                id++;
            _editor.AddPlayer(new RandomFaction(), id);
        }

        public void OnRemovePlayer(PlayerController player)
        {
            _editor.RemovePlayer(player);
        }

        public void UpdatePlayers()
        {
            for (int i = _playerSlots.childCount - 1; i >= 2; i--)
            {
                Transform slot = _playerSlots.GetChild(i);
                slot.SetParent(null);
                Destroy(slot.gameObject);
            }
            foreach (PlayerController player in _editor._players)
            {
                if (player != _editor._players._independents)
                    PlayerSlotController.Create(_playerSlots, player, this);
            }
        }
    }
}

using UnityEngine;
using System.Xml;

namespace MapEditor
{
    /// <summary>
    /// A battle map made in the editor. Its hexes carry only environment.
    /// </summary>
    public class EditorBattleMap : BattleMapController
    {
        public GameObject _armySlotPrefab;

        /// <summary>
        /// Marks the hexes the armies start on: the offsets of BattleUIController.PlaceArmy around
        /// (7, 5) for the attacker and, mirrored, (7, 15) for the defender.
        /// </summary>
        public void LayoutArmies()
        {
            int2[] positions = { new int2(-2, 0), new int2(-1, -1), new int2(0, 0), new int2(0, -2), new int2(2, -1), new int2(2, 0) };
            foreach (int2 pos in positions)
            {
                Instantiate(_armySlotPrefab, GetHex(7 + pos.x, 5 + pos.y).transform, false);
                Instantiate(_armySlotPrefab, GetHex(7 + pos.x, 15 - pos.y).transform, false);
            }
        }

        public void ResetHighlight()
        {
            HighlightHexes(null, 0);
        }

        /// <summary>
        /// Battle hexes have no terrain type (no battle reads one), so there is nothing to paint.
        /// </summary>
        public void PaintTerrain(TerrainType type, int brushSize, Vector3 worldPosition)
        {
        }

        /// <summary>
        /// A battle hex writes only attributes, so each gets its own element here.
        /// </summary>
        protected override void SerializeMap(XmlWriter writer)
        {
            writer.WriteStartElement("grid");
            foreach (HexagonController hex in _grid)
            {
                writer.WriteStartElement("hexagon");
                hex.Serialize(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}

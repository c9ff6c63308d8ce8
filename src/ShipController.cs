/*
 * A boardable ship with a move budget that Refresh resets to 12 and Exhaust spends. An army moving
 * onto it takes the ship, and the ship leaves its hex. Placing it on a hex registers it with that
 * hex's world map, and the remaining moves are saved as an attribute.
 */
using System.Xml;
using UnityEngine;

public class ShipController : GameObjectController
{
    int _movePoints;
    int _maxMovePoints = 12;

    public ShipController() {
        Refresh();
    }

    public int GetMoves() {
        return _movePoints;
    }

    public int GetMaxMoves() {
        return _maxMovePoints;
    }

    /// <summary>
    /// No floor is applied: 12 minus 15 leaves -3.
    /// </summary>
    public void Exhaust(int num) {
        _movePoints -= num;
    }

    public void Refresh() {
        _movePoints = _maxMovePoints;
    }

    public static ShipController Create(Transform parent) {
        GameObject shipObj = UnityHelper.CreatePrefab("worldMap/resources/shipPrefab", parent);
        ShipController shipController = shipObj.GetComponent<ShipController>();
        return shipController;
    }

    public override bool OnMovedOn(GameObjectController visitor) {
        ArmyController army = visitor.GetComponent<ArmyController>();
        if (army) {
            army.SetShip(this);
            // The ship sails with the army, so it leaves the hex where it waited.
            SetField(null);
        }
        // Returns false whether or not an army boarded.
        return false;
    }

    public override bool SetField(GameObject hexagon, bool ignoreMovingOn = false) {
        bool result = base.SetField(hexagon, ignoreMovingOn);

        // A null hexagon, as when an army boards, skips the map registration.
        WorldHexagonController hexCont = hexagon != null ? hexagon.GetComponent<WorldHexagonController>() : null;
        WorldMapController map = hexCont != null ? hexCont.GetWorldMap() : null;
        if (map != null) {
            map.AddResource(this);
        }
        return result;
    }

    public override void Serialize(XmlWriter writer) {
        writer.WriteStartElement("resource");
        base.Serialize(writer);
        writer.WriteAttributeString("movePoints", _movePoints.ToString());
        writer.WriteEndElement();
    }

    public override void Deserialize(XmlNode node, MapController map) {
        base.Deserialize(node, map);
        // A missing attribute falls back to full moves, 12.
        _movePoints = XmlHelper.GetAttrInt(node, "movePoints", _maxMovePoints);
    }
}

using System.Xml;
using UnityEngine;

/// <summary>
/// Shipyard that builds ships on a landing hexagon next to it.
/// </summary>
public class ShipyardController : VisitablePlaceController
{
    HexagonController _landingHexagon;

    // Position of a landing hexagon relative with the shipyard.
    int3 _landingField = new int3(-1, 1, 0);

    protected override AudioSound GetSound() {
        return AudioSound.PlaceShipyard;
    }

    public override bool OnVisit(OwnedObjectController visitor) {
        Modals.Open(ShipyardWindow.Create(this, visitor.GetOwner()));
        return true;
    }

    public void PurchaseShip() {
        // Needs Deserialize to have run first, since _landingHexagon is set only there.
        ShipController ship = ShipController.Create(_landingHexagon.transform);
        ship.transform.rotation = Quaternion.FromToRotation(Vector3.forward, transform.position - ship.transform.position);
        // Stands on the landing hex as a map ship does, so an army can board it.
        ship.SetField(_landingHexagon.gameObject, true);
    }

    public override void Deserialize(XmlNode node, MapController map) {
        base.Deserialize(node, map);
        // Rotates the relative offset by the shipyard's Y rotation, converts its own offset
        // coordinates to cube, adds the rotated offset and converts back to offset to find the
        // landing hex.
        int3 rotatedField = MapController.RotateCubeRight(_landingField, (int)transform.localRotation.eulerAngles.y);
        int3 currentField = MapController.OffsetToCube(Hex.GetX(), Hex.GetY());
        int2 landingField = MapController.CubeToOffset(currentField + rotatedField);
        _landingHexagon = map.GetHex(landingField.x, landingField.y);
    }
}

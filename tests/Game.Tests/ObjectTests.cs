/*
 * Checks how objects register on the hexes of a small map built by MapTests: units set and clear a
 * hex's occupant, other objects set its base, and a BlockedFieldsController adds proxies that base
 * and block neighbouring hexes. The second test saves an object turned by 60 degrees with
 * Serialize, reads it into a fresh object with Deserialize, and checks that the blocked hex turned
 * along with it.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class ObjectTests
{
    [Fact]
    public void UnitsOccupyAndLeaveFieldsAndPassingKeepsTheOccupant()
    {
        var map = MapTests.Map(5, 5);
        var me = new GameObject("me").AddComponent<PlayerController>();
        var a = MapTests.Unit(map.GetHex(1, 1), me);
        var b = MapTests.Unit(map.GetHex(2, 1), me);
        // Moving onto a hex another unit holds leaves that unit as the occupant; the mover is only
        // passing through it.
        a.SetField(map.GetHex(2, 1).gameObject);
        Assert.Null(map.GetHex(1, 1).OccupiedBy);
        Assert.Same(b, map.GetHex(2, 1).OccupiedBy);
        a.SetField(map.GetHex(3, 1).gameObject);
        Assert.Same(b, map.GetHex(2, 1).OccupiedBy);
        Assert.Same(a, map.GetHex(3, 1).OccupiedBy);
        Assert.Equal(map.GetHex(3, 1).GetPosition(), a.transform.position);

        var well = new GameObject("well").AddComponent<GameObjectController>();
        // A plain object sets the hex's base rather than its occupant, and it does not block the
        // hex.
        well.SetField(map.GetHex(3, 3).gameObject);
        Assert.Same(well, map.GetHex(3, 3).BasedBy);
        Assert.Null(map.GetHex(3, 3).OccupiedBy);
        Assert.False(map.GetHex(3, 3).IsBlocked());
        a.SetField(map.GetHex(3, 3).gameObject);
        Assert.Same(a, map.GetHex(3, 3).OccupiedBy);
        // A unit may stand on the based hex, but it cannot end its move there.
        Assert.False(map.GetHex(3, 3).CanEndOn());
    }

    [Fact]
    public void ProxiesBlockTheRotatedFieldsAndFollowTheObject()
    {
        var map = MapTests.Map(5, 5);
        var town = new GameObject("town").AddComponent<GameObjectController>();
        // Only the blocked field with index 3 is set; placed at (2, 2), it marks (3, 2), and the
        // object's own hex stays free.
        town.gameObject.AddComponent<BlockedFieldsController>()._blockedFields._fields[3] = true;
        town.SetField(map.GetHex(2, 2).gameObject);
        Assert.Same(town, map.GetHex(3, 2).BasedBy);
        Assert.True(map.GetHex(3, 2).IsBlocked());
        Assert.False(map.GetHex(2, 2).IsBlocked());

        // Saved turned by 60 degrees and read back: the blocked field turns clockwise (right -> bottom right).
        var text = new StringWriter();
        using (var writer = XmlWriter.Create(text))
        {
            // The rotation is set before Serialize so that the save contains it.
            town.transform.rotation = Quaternion.AngleAxis(60, Vector3.up);
            writer.WriteStartElement("place");
            town.Serialize(writer);
            writer.WriteEndElement();
        }
        // Clearing the field removes the object from its own hex and from its proxy's hex.
        town.SetField(null);
        Assert.Null(map.GetHex(3, 2).BasedBy);
        Assert.Null(map.GetHex(2, 2).BasedBy);

        var copy = new GameObject("copy").AddComponent<GameObjectController>();
        copy.gameObject.AddComponent<BlockedFieldsController>()._blockedFields._fields[3] = true;
        // The copy has the same unturned field 3, and the saved 60-degree turn moves its proxy
        // from (3, 2) to (2, 1).
        copy.Deserialize(XmlHelper.LoadXmlFromText(text.ToString()), map);
        Assert.Same(copy, map.GetHex(2, 2).BasedBy);
        Assert.Same(copy, map.GetHex(2, 1).BasedBy);
        Assert.Null(map.GetHex(3, 2).BasedBy);
        Assert.Single(copy.GetProxies());

        // With _blockedBlock off, the proxy hex stays based but no longer counts as blocked.
        copy.GetComponent<BlockedFieldsController>()._blockedBlock = false;
        Assert.False(map.GetHex(2, 1).IsBlocked());
    }
}

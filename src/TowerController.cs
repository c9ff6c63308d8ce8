/*
 * A static fortification at a fixed altitude of 3, whose accessibility is read from the XML
 * "accessible" attribute and defaults to true.
 */
using UnityEngine;
using System.Xml;

public class TowerController : FortificationController
{
    private bool _accessible = true;
    
    public override int GetAltitudeLevel() {
        return 3;
    }

    public override bool IsStaticObject() {
        return true;
    }

    public bool IsAccessible() {
        return _accessible;
    }

    public override void Deserialize(XmlNode node, MapController map) {
        base.Deserialize(node, map);
        _accessible = XmlHelper.GetAttrBool(node, "accessible", _accessible);
    }
}

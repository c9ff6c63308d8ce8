/*
 * A static map object whose altitude comes from the XML "level" attribute, falling back to the
 * current value of 0 when the attribute is missing.
 */
using UnityEngine;
using System.Xml;

public class DummyFortification : GameObjectController
{
    int _altitudeLevel = 0;
    public override int GetAltitudeLevel() {
        return _altitudeLevel;
    }    

    public override bool IsStaticObject() {
        return true;
    }

    public override void Deserialize(XmlNode node, MapController map) {
        base.Deserialize(node, map);
        _altitudeLevel = XmlHelper.GetAttrInt(node, "level", _altitudeLevel);
    }

}

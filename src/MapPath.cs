using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Path on the map through control points; subclasses build its geometry from them.
/// </summary>
public class MapPath : MonoBehaviour
{
    protected List<PathControlPoint> _points;

    protected virtual void Awake() {
        _points = new List<PathControlPoint>();
    }

    protected virtual void UpdateGeometry() {
    }

    public virtual void DestroyGeometry() {
    }

    public PathControlPoint Find(HexagonController hexagon) {
        return _points.Find(point => point._hexagon == hexagon);
    }

    /// <summary>
    /// Puts the point on the hexagon and after the given point (at the end for none).
    /// </summary>
    public void InsertPoint(PathControlPoint point, HexagonController hexagon, PathControlPoint after) {
        _points.Insert(after ? _points.IndexOf(after) + 1 : _points.Count, point);
        MovePoint(point, hexagon);
    }

    public void MovePoint(PathControlPoint point, HexagonController hexagon) {
        point.SetHexagon(hexagon);
        point.transform.position = hexagon.GetPosition();
        UpdateGeometry();
    }

    public void RemovePoint(PathControlPoint point) {
        _points.Remove(point);
        Destroy(point.gameObject);
        UpdateGeometry();
    }

    /// <summary>
    /// <path> with a <point x y/> per control point.
    /// </summary>
    public void Serialize(XmlWriter writer) {
        writer.WriteStartElement("path");
        foreach (var point in _points) {
            writer.WriteStartElement("point");
            writer.WriteAttributeString("x", point._hexagon.GetX().ToString());
            writer.WriteAttributeString("y", point._hexagon.GetY().ToString());
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Points are made from the prefab, or are bare objects when there is none (as in the game).
    /// </summary>
    public void Deserialize(XmlNode node, MapController map, GameObject pointPrefab) {
        foreach (XmlNode child in node.ChildNodes) {
            PathControlPoint point = pointPrefab ? Instantiate(pointPrefab, transform).GetComponent<PathControlPoint>() : UnityHelper.CreateObject<PathControlPoint>(transform, "point");
            point.SetHexagon(map.GetHex(XmlHelper.GetCoordinates(child)));
            point.transform.position = point._hexagon.GetPosition();
            _points.Add(point);
        }
        UpdateGeometry();
    }
}

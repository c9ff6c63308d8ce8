using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Base of every object on a hex. A moving object occupies its field, a static one is based on it;
/// a multi-hex object puts proxies on its blocked fields.
/// </summary>
public class GameObjectController : MonoBehaviour
{
	protected HexagonController _hex;
	List<GameObjectController> _proxies;

	public virtual HexagonController Hex { get { return _hex; } }

	// Clicking one of the blocked fields selects the main field.
	public bool _blockedRedirect { get { var blocked = GetComponent<BlockedFieldsController> (); return blocked && blocked._blockedRedirect; } }

	public GameObject GetField ()
	{
		return Hex ? Hex.gameObject : null;
	}

	/// <summary>
	/// Leaves the old field and takes the new one (null only leaves). A unit passing through keeps
	/// the occupant already there. Returns what the object based on the field answers to the visit.
	/// </summary>
	public virtual bool SetField (GameObject hexagon, bool ignoreMovingOn = false)
	{
		if (_hex) {
			if (_hex.OccupiedBy == this)
				_hex.OccupiedBy = null;
			if (_hex.BasedBy == this)
				_hex.BasedBy = null;
		}
		_hex = hexagon ? hexagon.GetComponent<HexagonController> () : null;
		if (_hex) {
			transform.position = _hex.GetPosition ();
			if (!IsStaticObject ()) {
				if (!_hex.OccupiedBy)
					_hex.OccupiedBy = this;
			} else
				_hex.BasedBy = this;
		}
		RefreshProxies ();
		if (!_hex || ignoreMovingOn)
			return false;
		GameObjectController basedBy = _hex.BasedBy;
		return basedBy && basedBy != this && basedBy.OnMovedOn (this);
	}

	public virtual bool OnMovedOn (GameObjectController visitor)
	{
		return false;
	}

	public virtual bool IsStaticObject ()
	{
		return true;
	}

	// Its own field stays free; the blocked fields block when the object says so.
	public virtual bool Blocks (HexagonController hex)
	{
		var blocked = GetComponent<BlockedFieldsController> ();
		return hex != _hex && blocked && blocked._blockedBlock;
	}

	public virtual bool BlocksRanged (HexagonController hex)
	{
		return Blocks (hex);
	}

	// Units of the same owner may pass.
	public virtual bool CanPassThrough (MovingUnitController unit)
	{
		OwnedObjectController owned = this as OwnedObjectController;
		return unit && owned && unit.GetOwner () == owned.GetOwner ();
	}

	public virtual bool CanBeJoinedBy (GameObjectController obj)
	{
		return false;
	}

	public virtual float GetAltitude ()
	{
		return 0.0f;
	}

	public virtual int GetAltitudeLevel ()
	{
		return 0;
	}

	public virtual void SetVisible (bool visible)
	{
		gameObject.SetActive (visible);
	}

	// A building seen on one of its fields is seen on all of them.
	public virtual void SetVisibility (PlayerController player, bool visible, bool update)
	{
		if (_proxies == null)
			return;
		foreach (GameObjectController obj in new List<GameObjectController> (_proxies) { this }) {
			WorldHexagonController hex = obj.Hex as WorldHexagonController;
			if (hex)
				hex.SetVisibility (player, visible, update, false);
		}
	}

	// Neighbour offsets of the blocked fields, not rotated.
	public List<int3> GetBlockedFields ()
	{
		var blocked = GetComponent<BlockedFieldsController> ();
		return blocked ? blocked.GetBlockedFields () : new List<int3> ();
	}

	public List<GameObjectController> GetProxies ()
	{
		return _proxies;
	}

	public virtual GameObjectController CreateProxy ()
	{
		GameObjectProxy proxy = UnityHelper.CreateObject<GameObjectProxy> (transform, "proxy");
		proxy._master = this;
		return proxy;
	}

	public void ClearProxies ()
	{
		if (_proxies == null)
			return;
		foreach (GameObjectController proxy in _proxies) {
			// A based proxy reads as its master on the field.
			if (proxy.Hex && proxy.Hex.BasedBy == this)
				proxy.Hex.BasedBy = null;
			proxy.SetField (null);
			Destroy (proxy.gameObject);
		}
		_proxies = null;
	}

	// Puts proxies on the blocked fields around the field, rotated with the object.
	public void RefreshProxies ()
	{
		ClearProxies ();
		if (!_hex)
			return;
		int3 center = MapController.OffsetToCube (_hex.GetX (), _hex.GetY ());
		foreach (int3 coords in GetBlockedFields ()) {
			int3 cube = center + MapController.RotateCubeRight (coords, (int)transform.localRotation.eulerAngles.y);
			HexagonController hex = _hex.GetMap ().GetHex (MapController.CubeToOffset (cube));
			if (hex == null)
				continue;
			GameObjectController proxy = CreateProxy ();
			proxy.SetField (hex.gameObject, true);
			if (_proxies == null)
				_proxies = new List<GameObjectController> ();
			_proxies.Add (proxy);
		}
	}

	public GameObjectController GetNearestMeOrProxy (Vector3 point)
	{
		GameObjectController nearest = this;
		if (_proxies != null)
			foreach (GameObjectController proxy in _proxies)
				if (Vector3.Distance (proxy.transform.position, point) < Vector3.Distance (nearest.transform.position, point))
					nearest = proxy;
		return nearest;
	}

	// Attributes only, so subclasses may add theirs after it.
	public virtual void Serialize (XmlWriter writer)
	{
		writer.WriteAttributeString ("name", name);
		writer.WriteAttributeString ("x", Hex.GetX ().ToString ());
		writer.WriteAttributeString ("y", Hex.GetY ().ToString ());
		writer.WriteAttributeString ("rotation", GetRotation ().ToString ());
	}

	// The facing that Deserialize reads back.
	protected virtual float GetRotation ()
	{
		return transform.rotation.eulerAngles.y;
	}

	// The rotation is set first, so proxies are put on the rotated fields.
	public virtual void Deserialize (XmlNode node, MapController map)
	{
		transform.rotation = Quaternion.AngleAxis (XmlHelper.GetAttrFloat (node, "rotation"), Vector3.up);
		HexagonController hex = DeserializeHex (node, map);
		SetField (hex ? hex.gameObject : null, true);
	}

	public static HexagonController DeserializeHex (XmlNode node, MapController map)
	{
		int2 coords = XmlHelper.GetCoordinates (node);
		return map.GetHex (coords.x, coords.y);
	}
}

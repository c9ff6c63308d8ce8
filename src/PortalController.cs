/*
 * A portal place linked to a target hex. When an army moves on, CanTeleport refuses the move if
 * the target holds a friendly army that cannot absorb the visitor, and posts news. Otherwise
 * effects and sound play at both ends and a TransportAction with a 1.1 second delay goes to the
 * world UI. The target is saved as x and y, and loading also registers it as a proxy on one side
 * of the portal's hex.
 */
using System.Xml;
using UnityEngine;

public class PortalController : PlaceController
{
	private WorldHexagonController _target;

	public WorldHexagonController GetTarget ()
	{
		return _target;
	}

	override protected AudioSound GetSound ()
	{
		return AudioSound.PlacePortal;
	}

	public bool CanTeleport (ArmyController army)
	{
		if (!army)
			return false;
		
		// This is null when the target hex is empty or holds something other than an army.
		ArmyController armyOnTarget = _target.OccupiedBy as ArmyController;
		if (armyOnTarget && armyOnTarget.GetOwner () == army.GetOwner () && !armyOnTarget.CanAbsorb (army))
		{
			army.GetOwner ().AddNews (Localization.Get ("$NEWS_PORTAL_UNABLE_JOIN"), army.GetOwner ());
			return false;
		}
		return true;
	}

	override public bool OnMovedOn (GameObjectController visitor)
	{
		ArmyController army = visitor as ArmyController;
		if (!CanTeleport (army))
			return true;

		CreateEffect (transform, "teleport", 3);
		CreateEffect (_target.transform, "teleport", 3);
		AudioManager.Play (GetSound (), army.gameObject);

		GameController gameController = GameController.GetInstance ();
		WorldUIController wui = gameController._ui as WorldUIController;
		TransportAction action = new TransportAction (wui, army, this._hex, this._target, 1.1f);
		wui.SetAction (action);

		return false;
	}

	override protected void SerializeBase (XmlWriter writer)
	{
		base.SerializeBase (writer);

		writer.WriteStartElement ("target");
			writer.WriteAttributeString ("x", _target.GetX ().ToString ());
			writer.WriteAttributeString ("y", _target.GetY ().ToString ());
		writer.WriteEndElement ();
	}

	public override void Deserialize (XmlNode node, MapController map)
	{
		base.Deserialize (node, map);
		_target = DeserializeHex (node.SelectSingleNode ("target"), map) as WorldHexagonController;
		WorldHexagonController hex = Hex as WorldHexagonController;
		// The +1 rounds a yaw just below a multiple of 60 up to it. For example, yaw 0 gives side
		// 4, yaw 180 gives 181/60 = 3, then 7 % 6 = 1, and yaw 300 gives 9 % 6 = 3.
		int side = (int)((transform.rotation.eulerAngles.y + 1) / 60) + 4;
		hex.SetProxy (side % 6, _target);
	}
}

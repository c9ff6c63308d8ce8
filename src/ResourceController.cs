/*
 * A static, flagless pickup that holds gold. When an army steps on it, human owners go through
 * AnnounceResources, which by default just calls AddResources, while others call AddResources
 * directly. The gold goes to the owner, the stored amount is zeroed and the object is destroyed if
 * CanDestroy allows it. Loading reads "gold" and passes each child node to DeserializeChildNode.
 */
using UnityEngine;
using System.Xml;

public class ResourceController : OwnedObjectController
{
	public int _gold;

	public override bool IsStaticObject ()
	{
		return true;
	}

	virtual public bool CanDestroy ()
	{
		return true;
	}

	override protected bool NeedFlag ()
	{
		return false;
	}

	public override bool OnMovedOn (GameObjectController visitor)
	{
		ArmyController army = visitor as ArmyController;

		PlayerController player = army.GetOwner();
		// An army without an owner picks nothing up and skips the base capture logic.
		if (player == false)
			return false;

		if (player.IsHuman ())
			AnnounceResources (army);
		else
			AddResources (army);

		// Because NeedFlag is false, a capture here only stores the new owner.
		return base.OnMovedOn (visitor);
	}

	virtual public void AnnounceResources (ArmyController visitor)
	{
		AddResources (visitor);
	}

	virtual public void AddResources (ArmyController visitor)
	{
		if (_gold > 0)
			visitor.GetOwner ().AddGold (_gold);
		// Zeroing the gold means an object that CanDestroy keeps alive pays out only once.
		_gold = 0;

		if (this.CanDestroy())
			Destroy (gameObject);
	}

	virtual protected void SerializeBase (XmlWriter writer)
	{
		base.Serialize (writer);
		writer.WriteAttributeString ("gold", _gold.ToString ());
	}

	public override void Serialize (XmlWriter writer)
	{
		writer.WriteStartElement ("resource");
		SerializeBase (writer);
		writer.WriteEndElement ();
	}
	
	virtual protected void DeserializeChildNode (XmlNode node)
	{

	}

	public override void Deserialize (XmlNode node, MapController map)
	{
		base.Deserialize (node, map);
		_gold = XmlHelper.GetAttrInt (node, "gold", _gold);

		foreach (XmlNode child in node)
			DeserializeChildNode (child);
	}
}

/*
 * A mine that pays a flat 50 per day of its own resource type and 0 for any other type. It
 * registers itself with each new owner and saves as a "mine" element carrying its type.
 */
using UnityEngine;
using System.Xml;

public class MineController : OwnedObjectController
{
	public ResourceType _name;

	public int DayIncome (ResourceType type)
	{
        return this._name == type ? 50 : 0;
    }

	public override void SetOwner (PlayerController player)
	{
		// AddMine runs even when the player is already the owner, because base.SetOwner only
		// returns early after this call.
		player.AddMine (this);
		base.SetOwner (player);
	}

    public override void Serialize(XmlWriter writer)
    {
        writer.WriteStartElement("mine");
        base.Serialize(writer);
        writer.WriteAttributeString("type", this._name.ToString());
        writer.WriteEndElement();
    }
}

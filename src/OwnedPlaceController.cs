/*
 * An owned place that registers itself with each new owner and plays its sound when an object
 * owned by a human moves onto it. It saves inside a "place" element. Its town income increment
 * defaults to 0.
 */
using UnityEngine;
using System.Xml;

public class OwnedPlaceController : OwnedObjectController
{
	virtual protected AudioSound GetSound ()
	{
		return AudioSound.None;
	}

	public override void SetOwner (PlayerController player)
	{
		// AddPlace runs even when the owner is unchanged, because base.SetOwner returns early only
		// afterwards.
		player.AddPlace (this);
		base.SetOwner (player);
	}

	public override bool OnMovedOn (GameObjectController visitor)
	{
		OwnedObjectController controller = visitor as OwnedObjectController;
		if (controller && controller.GetOwner () && controller.GetOwner().IsHuman ())
			AudioManager.Play (GetSound ());
		return base.OnMovedOn (visitor);
	}
	
	public override void Serialize (XmlWriter writer)
	{
		writer.WriteStartElement ("place");
		base.Serialize (writer);
		writer.WriteEndElement ();
	}

	public virtual float TownIncomeIncrement (ResourceType type)
	{
		return 0;
	}
}

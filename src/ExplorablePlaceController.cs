/*
 * A base for places that are explored once. A human visitor gets the exploration window, or only a
 * news line once the place is explored. Any other visitor calls Explore directly. Subclasses
 * supply the texts, Explore and the reward. GetReward marks the place explored, and the flag is
 * saved as an "explored" attribute.
 */
using UnityEngine;

public class ExplorablePlaceController : VisitablePlaceController
{
	protected bool _explored;

	public virtual string GetMainText ()
	{
		return string.Empty;
	}

	public virtual string GetInfoText ()
	{
		return string.Empty;
	}

	public virtual void Explore (OwnedObjectController visitor)
	{
	}

	override protected AudioSound GetSound()
	{
		return AudioSound.PlaceRuins;
	}

	override public bool OnVisit (OwnedObjectController visitor)
	{
		PlayerController player = visitor.GetOwner();
		if (player.IsHuman ())
		{
			if (_explored)
				player.AddNews (Localization.Get ("$NEWS_PLACE_EXPLORED"), player);
			else
				Modals.Open (ExplorationWindow.Create (this, visitor));
			// Returns true for human visitors, and false after an automatic Explore.
			return true;
		}
		this.Explore (visitor);
		return false;
	}

	virtual public void GetReward (Reward reward)
	{
		this._explored = true;
	}

	override protected void SerializeBase (System.Xml.XmlWriter writer)
	{
		base.SerializeBase(writer);
		writer.WriteAttributeString ("explored", _explored.ToString ());
	}

	public override void Deserialize (System.Xml.XmlNode node, MapController map)
	{
		base.Deserialize (node, map);
		// A missing attribute keeps the current value.
		_explored = XmlHelper.GetAttrBool (node, "explored", _explored);
	}
}

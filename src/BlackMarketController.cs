/*
 * Sells up to three artifacts, each at twice its base price, to the army of a human player that
 * has a hero. The slot array is exposed read-only. A purchase clears the slot it came from. Saving
 * writes one "artifact" element per slot, with empty text for an empty slot.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using System;
using System.Xml;

public class BlackMarketController : VisitablePlaceController
{
	private Artifact[] _artifacts = new Artifact[3];
	private float _priceMultiplier = 2.0f;

	override protected AudioSound GetSound ()
	{
		return AudioSound.PlaceBlackMarket;
	}

	override public bool OnVisit (OwnedObjectController visitor)
	{
		ArmyController army = visitor as ArmyController;
		PlayerController player = visitor.GetOwner ();
		// Human owners get true whether the window opens or only a news line is posted. All other
		// owners get false.
		if (player && player.IsHuman())
		{
			if (army.HasHero ())
				Modals.Open (BlackMarketWindow.Create (this, army));
			else
				player.AddNews (Localization.Get("$NEWS_BLACK_MARKET_UNABLE_WITHOUT_HERO"), player);
			return true;
		}
		return false;
	}

	public ReadOnlyCollection<Artifact> GetArtifacts ()
	{
		return System.Array.AsReadOnly<Artifact>(this._artifacts);
	}

	public int GetArtifactPrice (Artifact artifact)
	{
		// The cast truncates the result, so a base price of 75.7 becomes 151.
		return (int)(artifact.GetPrice () * _priceMultiplier);
	}

	public bool BuyArtifact (Artifact artifact, ArmyController visitor)
	{
		PlayerController player = visitor.GetOwner ();
		int price = GetArtifactPrice (artifact);
		// When the player lacks gold, nothing changes: no gold is taken, no artifact is given and
		// the slot is not cleared.
		if (player.GetGold () < price)
			return false;
		player.AddGold (-price);
		(visitor.GetHero () as HeroStats).AddArtifact (artifact);
		// Every slot holding this same reference is cleared, so the sold artifact disappears from
		// GetArtifacts.
		for (int i = 0; i < this._artifacts.Length; ++i)
			if (this._artifacts [i] == artifact)
				this._artifacts [i] = null;
		return true;
	}

	override protected void SerializeBase (XmlWriter writer)
	{
		base.SerializeBase (writer);
		foreach (var artifact in _artifacts)
			writer.WriteElementString ("artifact", artifact != null ? artifact.Name : String.Empty);
	}

	public override void Deserialize (XmlNode node, MapController map)
	{
		base.Deserialize (node, map);
		int i = 0;
		// Children with empty text or with names GetArtifact does not resolve are skipped. The
		// index only advances on a hit, so loaded artifacts fill the slots from the front.
		foreach (XmlNode son in node)
		{
			if (son.InnerText != String.Empty)
			{
				Artifact artifact = ConfigStatsProvider.GetArtifact (son.InnerText);
				if (artifact != null)
					_artifacts [i++] = artifact;
			}
		}
	}
}

/*
 * Base for the gate, tower and wall controllers. Fortifications are excluded from the win check,
 * can be linked into a chain, and may take an exact local position from XML after the base
 * deserialisation.
 */
using UnityEngine;
using System.Xml;


public class FortificationController : BattleUnitController
{

	public override bool ExcludeFromWinCheck()
	{
		return true;
	}

	public void SetPrev(FortificationController prev)
	{
		_next = prev;
	}

	public void SetNext(FortificationController next)
	{
		_prev = next;
	}

	/// <summary>
	/// A null predecessor leaves both objects unlinked; otherwise each of the two gets a reference
	/// to the other.
	/// </summary>
	public void Link(FortificationController prev)
	{
		if (prev == null)
			return;

		prev.SetNext(this);
		SetPrev(prev);
	}

	public override void Deserialize(XmlNode node, MapController map)
	{
		base.Deserialize(node, map);
		// The optional position attribute overrides the placement done by the base
		// deserialisation.
		if (XmlHelper.HasAttr(node, "position"))
			transform.localPosition = XmlHelper.GetAttrVector3(node, "position");
	}

	FortificationController _prev = null;
	FortificationController _next = null;
}

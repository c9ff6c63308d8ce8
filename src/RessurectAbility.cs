using System.Xml;
using UnityEngine;

/// A spell bringing a dead unit of the caster back to life where its corpse lies.
public class RessurectAbility : MagicAbility
{
	/// Part of the stack lost in this battle that comes back per point of spell power.
	protected float _ratio = 0.2f;

	/// Revives a dead unit on its hex with count units (at least one) at full lives.
	public static void Ressurect (BattleUnitController unit, float count)
	{
		var stats = unit.GetUnitStats ();
		stats.Heal (stats.GetMaxLives ());
		stats._count = Mathf.Max (1, Mathf.RoundToInt (count));
		unit.Hex.OccupiedBy = unit;
		unit.PlayRessurect ();
	}

	/// Number of units brought back from a dead stack.
	protected float Count (UnitStats dead, PlayerController caster)
	{
		return dead.GetLastBattleCount () * Mathf.Min (1f, _ratio * caster.GetSpellPower ());
	}

	protected override void Affect (BattleUnitController unit)
	{
		Ressurect (unit, Count (unit.GetUnitStats (), _caster));
	}

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (XmlNode node)
	{
		if (node.Name == "ratio") {
			_ratio = XmlHelper.GetFloat (node, _ratio);
		} else {
			base.LoadAttribute (node);
		}
	}
}

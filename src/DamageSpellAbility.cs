using System.Xml;

/// A spell dealing magic damage to an enemy unit, in one hit or several.
public class DamageSpellAbility : MagicAbility
{
	protected int _damage;
	protected int _hits = 1;

	/// Damage that gets through the target's magic resistance.
	public static int CalcDamage (int damage, UnitStats target)
	{
		return target.CalcRealDamage (damage, DamageType.Magic);
	}

	/// Damage of one hit; the base damage is multiplied by the caster's spell power.
	public int CalcDamage (PlayerController caster, UnitStats target)
	{
		return CalcDamage (_damage * caster.GetSpellPower (), target);
	}

	public int NumOfHits ()
	{
		return _hits;
	}

	protected override void Affect (BattleUnitController unit)
	{
		for (int i = 0; i < _hits; i++) {
			EventController.OnDamage (null, unit, CalcDamage (_caster, unit.GetUnitStats ()), DamageType.Magic);
		}
	}

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (XmlNode node)
	{
		switch (node.Name) {
		case "damage":
			_damage = XmlHelper.GetInt (node);
			break;
		case "hits":
			_hits = XmlHelper.GetInt (node, _hits);
			break;
		default:
			base.LoadAttribute (node);
			break;
		}
	}
}

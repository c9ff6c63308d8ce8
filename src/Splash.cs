/*
 * Spreads part of an attack to other enemy units when the owner hits. The loaded pattern picks the
 * hexes: circle takes those around the target, and angle takes two hexes found from the attacker's
 * position and its direction to the target. SplashHexAttack filters each hex's occupant and deals
 * damage recomputed from the attacker's main attack ability, scaled by the percentage.
 */
using System.Linq;
using UnityEngine;

/// Splash attack passive.
public class Splash : PassiveAbility
{
	protected int _percentage = 100;
	protected string _pattern = string.Empty;

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (System.Xml.XmlNode node)
	{
		// Unlike the other loaders here, names match case-sensitively, so only the exact names
		// Percentage and Pattern are read.
		switch (node.Name) {
		case "Percentage":
			_percentage = XmlHelper.GetInt (node, _percentage);
			break;
		case "Pattern":
			_pattern = node.InnerText.ToLower ();
			break;
		default:
			base.LoadAttribute (node);
			break;
		}
	}

	/// Makes an attack from the hex to the target.
	private void SplashHexAttack (HexagonController hex, BattleUnitController attacker, BattleUnitController originalTarget, int damage, DamageType damageType)
	{
		var mainAttackAbility = attacker.MainAttackAbility as AttackAbility;
		var occupant = hex.OccupiedBy;
		var target = occupant ? occupant as BattleUnitController : null;
		if (!target || target.IsDead () || target == originalTarget) {
			return;
		}
		if (target.GetUnitStats ().GetUnitType () == UnitStats.Type.FORTIFICATION) {
			return;
		}
		if (target.GetOwner () != attacker.GetOwner ()) {
			// Damage is recomputed against the original target rather than taken from the hit: 50
			// percent of a computed 13 gives 6.5, which is truncated to 6.
			var splashDamage = 0.01f * _percentage * mainAttackAbility.CalcDamage (new AttackContext (attacker._stats, originalTarget._stats, null, false));
			EventController.OnDamage (null, target, (int)splashDamage, mainAttackAbility.GetDamageType ());
		}
	}
	
	/// Called when an unit hit.
	public override void OnHit (BattleUnitController attacker, BattleUnitController target, int damage, DamageType damageType)
	{
		var map = attacker.Hex.GetMap ();

		if (_pattern == "circle" && target.Hex) {
			var originHex = target.Hex;
			originHex.GetMap ().ForHexesAround<HexagonController> (originHex, 1, (hex) => {
				SplashHexAttack (hex, attacker, target, damage, damageType);
				return false;
			});
		} else if (_pattern == "angle" && target.Hex) {
			int3 attCube = MapController.OffsetToCube (attacker.Hex.GetX (), attacker.Hex.GetY ());
			int3 dirCube = MapController.OffsetToCube (target.Hex.GetX (), target.Hex.GetY ()) - attCube;
			// The attacker-to-target cube offset is rotated by 60 and by 300, and each result is
			// added back to the attacker's cube position.
			int3 rot1 = MapController.RotateCubeRight (dirCube, 60);
			int3 rot2 = MapController.RotateCubeRight (dirCube, 300);
			var hex1 = map.GetHex (MapController.CubeToOffset (attCube + rot1));
			var hex2 = map.GetHex (MapController.CubeToOffset (attCube + rot2));
			if (hex1) {
				SplashHexAttack (hex1, attacker, target, damage, damageType);
			}
			if (hex2) {
				SplashHexAttack (hex2, attacker, target, damage, damageType);
			}
		}
		base.OnHit (attacker, target, damage, damageType);
	}
}

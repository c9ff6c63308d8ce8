/*
 * Brings a dead unit back. OnDeath remembers the hex the unit died on. OnNewRound counts down
 * while the unit is dead, then places it on that hex or a free neighbour, resurrects it with a
 * quarter of its last battle count, adds No Corpse and removes this passive.
 */
using System.Linq;
using UnityEngine;

/// Rise from ashes passive.
public class RiseFromAshesPassive : DeepCopyPassive
{
	private GameObject _field;
	private int _riseDuration = 2;

	/// Called when an attached unit is dead.
	public override void OnDeath (BattleUnitController unit)
	{
		base.OnDeath (unit);
		_field = unit.GetField ();
	}

	/// Finds a field near the death place if it's occupied.
	private HexagonController FindNonOccupiedField()
	{
		var deathHex = _field.GetComponent<HexagonController> ();
		if (deathHex._occupiedBy == null) {
			return deathHex;
		} else {
			HexagonController neighbourHexagon = null;
			MapController map = deathHex.GetMap ();
			map.ForHexesAround<HexagonController> (deathHex, 1, (hex) => {
				if (!hex._occupiedBy) {
					neighbourHexagon = hex;
				}
				return false;
			});
			return neighbourHexagon;
		}
	}

	/// Called when a round started.
	public override void OnNewRound (BattleUnitController unit)
	{
		base.OnNewRound (unit);
		if (!unit.IsDead ()) {
			return;
		}
		// Starting from 2, the first round after death only counts down and the second tries to
		// rise. If no free hex is found, later rounds try again.
		_riseDuration--;
		if (_riseDuration > 0) {
			return;
		}
		var deathHex = FindNonOccupiedField ();
		if (deathHex == null) {
			return;
		}
		unit.SetField (deathHex.gameObject);
		unit.transform.localPosition = deathHex.transform.position;
		RessurectAbility.Ressurect (unit, 0.25f * unit._stats.GetLastBattleCount ());
		unit.AddPassive (PassiveAbility.Create ("No Corpse", unit.GetUnitStats()));
		unit.RemovePassive (this);
	}
}

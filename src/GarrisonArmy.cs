/*
 * An army that defends an explorable place. It is created without a parent, reports the place's
 * hex as its own and does not guard a field. It passes its battle reward to the place, which marks
 * the place explored. After dead units are removed, a garrison that still has units hands itself
 * to a RuinsController place and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarrisonArmy : ArmyController
{
	private ExplorablePlaceController _garrisonedPlace;
	private HexagonController _garrisonedHex;

	public static GarrisonArmy Create (List<UnitStats> units,
		ExplorablePlaceController place, PlayerController owner)
	{
		GarrisonArmy result = UnityHelper.CreatePrefab("worldMap/armies/garrisonArmyPrefab", null).
			GetComponent<GarrisonArmy>();
		result._garrisonedHex = place.Hex;
		result._garrisonedPlace = place;
		result.SetOwner (owner);
		result.SetUnits (units);
		return result;
	}

	override public HexagonController Hex
	{
		get
		{
			// Fixed at Create to the garrisoned place's hex.
			return _garrisonedHex;
		}
	}

	override protected void GuardField ()
	{
		// do not guard
	}

	override public Reward GetReward ()
	{
		Reward reward = base.GetReward ();
		// The place gets the base reward object, so whatever it adds is returned to the caller.
		this._garrisonedPlace.GetReward (reward);
		return reward;
	}

	override public void RemoveDeadUnits ()
	{
		base.RemoveDeadUnits ();
		// The handover and destruction run only while at least one unit remains. With zero units,
		// nothing further happens here.
		if (GetUnitsCount () > 0)
		{
			RuinsController ruins = this._garrisonedPlace as RuinsController;
			if (ruins != null)
				ruins.UpdateGarrison (this);
			Destroy ();
		}
	}
}

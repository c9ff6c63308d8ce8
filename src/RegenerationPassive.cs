/*
 * At each new round, after the base per-round damage, a living unit below its max lives heals
 * _livesPerRound times its level (3 at level 2 heals 6), and a message and a heal effect are
 * shown, the effect removed after 3 seconds.
 */
using UnityEngine;

/// A regeneration passive.
public class RegenerationPassive : PassiveAbility
{
	string _effectName = "heal";
	int _livesPerRound = 3;

	/// Called when a round started.
	public override void OnNewRound (BattleUnitController unit)
	{
		base.OnNewRound (unit);
		if (!unit.IsDead () && unit.GetLives () < unit.GetMaxLives ()) {
			TitleManager.CreateMessage (unit._stats.Title + " regenerate " + _livesPerRound + " lives.", unit.GetOwner ());
			unit.Heal (_livesPerRound * unit._stats.Level);
			var effectObj = UnityHelper.CreatePrefab ("fx/" + _effectName + "/effectPrefab", unit.transform);
			effectObj.AddComponent<FX.SimpleEffect> ();
			Object.Destroy (effectObj, 3);
		}
	}
}

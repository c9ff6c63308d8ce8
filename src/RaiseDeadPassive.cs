using UnityEngine;

/// A passive when a unit raise dead.
public class RaiseDeadPassive : OnHitPassive
{
	/// Checks if the passive succeeded.
	protected override bool IsSucceeded (BattleUnitController target, DamageType damageType)
	{
		// A raise needs a dead target that leaves a corpse before the base chance is rolled.
		if (!target.IsDead () || target.HasPassive<NoCorpseAbility> ()) {
			return false;
		}

		return base.IsSucceeded (target, damageType);
	}
}

/*
 * When the on-hit passive succeeds, each unit around the enemy's hex that has a different owner
 * from the passive's unit gets a thunder effect and a fixed 8 magic damage, with no attacker
 * passed.
 */
using UnityEngine;

public class ThunderDamagePassive : OnHitPassive
{
	/// Called when a passive is triggered.
	protected override void OnSuccess (BattleUnitController self, BattleUnitController enemy, int damage)
	{
		var hex = enemy.Hex;
		
		hex.GetMap ().ForHexesAround<HexagonController> (hex, 1, (neighbour) => {
			var target = Ability.GetOccupyingObject<BattleUnitController> (neighbour.gameObject);
			if (target != null && target.GetOwner () != self.GetOwner ()) {
				var visualEffect = FX.Effect.Create (target, "thunderDamage");
				visualEffect.Destroy ();
				
				EventController.OnDamage (null, target, 8, DamageType.Magic);
			}
			return false;
		});
		base.OnSuccess (self, enemy, damage);
	}
};

/// A spell raising the top corpse of a hex as a new unit of the caster, for this battle only.
public class RaiseDeadAbility : RessurectAbility
{
	protected override void Affect (BattleUnitController unit)
	{
		Raise (_caster, unit.Hex);
	}

	/// The corpse is replaced by a copy of its unit owned by owner; its own army keeps it dead.
	public void Raise (PlayerController owner, HexagonController hex)
	{
		var corpse = (hex as BattleHexagonController).GetTopCorpse ();
		if (!corpse || !corpse.IsDead ()) {
			return;
		}
		var raised = BattleUnitController.CreateNew (corpse.GetUnitStats ().Clone (), hex, owner);
		Ressurect (raised, Count (corpse.GetUnitStats (), owner));
		UnityEngine.Object.Destroy (corpse.gameObject);
	}
}

/*
 * A world-map ability for the selected army. SelectTarget checks the clicked hex and finds a path,
 * using melee pathing if an army stands there. DoAction attacks or merges with an army at distance
 * 1 or less at once. Otherwise it walks the selected path, stopping one hex short of a target army
 * and resolving the encounter when the move finishes.
 */
using UnityEngine;

public class MoveOrBattleAbility : WorldMoveAbility
{
	public override SelectionFlag GetSelectionFlag()
	{
		return SelectionFlag.AliveOrEmpty;
	}

	public override AbilityReturn SelectTarget(GameObject selection, GameUIController ui)
	{
		WorldHexagonController hex = this.GetSelectionHex (selection);
		// The hex must exist and be passable for the selected unit, and a unit must be selected,
		// checked through Unity's bool conversion.
		if (hex == null || !hex.CanPassThrough (ui.SelectedUnit (), true) || ui.SelectedUnit () == false)
			return AbilityReturn.Failed;

		ArmyController selArmy = ui.SelectedUnit().GetComponent<ArmyController>();
		ArmyController targetArmy = Ability.GetOccupyingObject<ArmyController>(hex.gameObject);
		if (selArmy && targetArmy)
		{
			// Clicking the army's own hex only allows deselection.
			if (targetArmy == selArmy)
				return AbilityReturn.CanDeselect;
			// Only a friendly army that cannot absorb the selected one is refused with news. Enemy
			// armies go on to pathing.
			if (targetArmy && targetArmy.GetOwner() == ui.SelectedUnit().GetOwner() && !targetArmy.CanAbsorb (selArmy))
			{
				PlayerController owner = selArmy.GetOwner ();
				owner.AddNews(Localization.Get("$GUI_MODAL_JOIN_ARMIES_UNABLE"), owner);
				return AbilityReturn.Failed;
			}
		}

		// A failed path search returns CanDeselect rather than Failed.
		bool result = this.FindAndAssignPath(ui, hex, targetArmy != null ? Path.PathType.MEELE : Path.PathType.MOVE);
		return result ? AbilityReturn.Success : AbilityReturn.CanDeselect;
	}

	/// <summary>
	/// Needs at least one move left. An army of another owner starts a battle from the attacker's
	/// hex. A friendly army absorbs the selected one, whose model is refreshed, and the merged army
	/// becomes the selection. Every case after the move check returns CanDeselect.
	/// </summary>
	private AbilityReturn DoActionTargetInRange(ArmyController tgtArmy, GameUIController ui)
	{
		MovingUnitController selUnit = ui.SelectedUnit ();
		if (selUnit == null || selUnit.Moves < 1)
			return AbilityReturn.Failed;

		ArmyController selArmy = selUnit.gameObject.GetComponent<ArmyController>();
		if (tgtArmy && selArmy.GetOwner () != tgtArmy.GetOwner ())
		{
			WorldUIController wui = ui.GetComponent<WorldUIController>();
			wui.WantToBattle(selArmy, tgtArmy, selArmy.Hex);
		}
		else if (tgtArmy != null && tgtArmy.AbsorbArmy (selArmy))
		{
			selArmy.UpdateModel ();
			ui.SelectUnit(tgtArmy.gameObject, false);
		}
		return AbilityReturn.CanDeselect;
	}

	public override AbilityReturn DoAction(GameObject selection, GameUIController ui)
	{
		WorldHexagonController hex = this.GetSelectionHex (selection);
		MovingUnitController selUnit = ui.SelectedUnit ();
		ArmyController selArmy = selUnit.gameObject.GetComponent<ArmyController>();
		ArmyController targetArmy = Ability.GetOccupyingObject<ArmyController>(hex.gameObject);

		if (!selArmy.SomeActive())
			return AbilityReturn.Failed;
		if (selArmy == targetArmy)
			return AbilityReturn.Failed;

		// -1 is used only when there is no target. For example, a target on a neighbouring hex has
		// distance 1 and is handled at once.
		float distance = targetArmy ? MapController.FlyDistance(selUnit.Hex, targetArmy.Hex) : -1;

		if (targetArmy != null && distance <= 1)
			return DoActionTargetInRange (targetArmy, ui);

		if (selUnit.SelectedPath != null)
		{
            GameUIController.ActionHandler onFinished = null;
            if (targetArmy)
            {
                // The last node is the target's own hex, so the army stops next to it.
                selUnit.SelectedPath.RemoveLast();
                onFinished = delegate(ActionState state)
                {
                    // Adjacency is checked again after the move, because the move may end
                    // elsewhere. Only a finished move at distance 1 or less triggers the battle or
                    // merge.
                    if (state == ActionState.Finished && MapController.FlyDistance(selUnit.Hex, targetArmy.Hex) <= 1)
                        DoActionTargetInRange(targetArmy, ui);
                };
            }
			AbilityReturn moveResult = DoMove (selUnit, selUnit.SelectedPath, ui, onFinished);
			// With a target this reports Success whatever DoMove returned.
			return targetArmy ? AbilityReturn.Success : moveResult;
		}
		// Without a selected path, nothing moves and Success is still returned.
		return AbilityReturn.Success;
	}
}

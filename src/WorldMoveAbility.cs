/*
 * Moves the selected world-map army along a path. SelectTarget resolves the clicked hex and
 * assigns a path, Highlight drops that path when no stack is active, and DoAction runs DoMove with
 * the stored path. DoMove splits off inactive stacks, deselects a town the army is leaving,
 * handles a jump through an adjacent portal, and hands a MoveAction to the UI.
 */
using UnityEngine;

//adds/removes path
public class WorldMoveAbility : UnitAbility
{
    public WorldMoveAbility() : base()
    {
    }

    public override SelectionFlag GetSelectionFlag()
    {
        return SelectionFlag.EmptyField;
    }

    /// <summary>
    /// A click on a hex whose base object has _blockedRedirect is redirected to that object's own
    /// field.
    /// </summary>
    public WorldHexagonController GetSelectionHex(GameObject selection)
    {
        WorldHexagonController hex = selection ? selection.GetComponent<WorldHexagonController>() : null;
        if (hex)
        {
            GameObjectController obj = hex.BasedBy;
            if (obj && obj._blockedRedirect)
                hex = obj.GetField().GetComponent<WorldHexagonController>();
        }
        return hex;
    }

    public bool FindAndAssignPath(GameUIController ui, WorldHexagonController to, Path.PathType pathType)
    {
        Path path = ui._playground.FindPath(ui.SelectedUnit(), to.gameObject, pathType, true);
        if(path != null)
        {
            ui.SelectedUnit().SelectedPath = path;
        }
        return path != null;
    }

    public override AbilityReturn SelectTarget(GameObject selection, GameUIController ui)
    {
        WorldHexagonController hex = GetSelectionHex(selection);
        if (!hex || !hex.CanPassThrough(ui.SelectedUnit())|| !ui.SelectedUnit())
            return AbilityReturn.Failed;
        // A target controller on the hex returns CanDeselect without assigning a path.
        if (GetOccupyingObject<TargetController>(hex.gameObject) != null)
            return AbilityReturn.CanDeselect;
        return FindAndAssignPath(ui, hex, Path.PathType.MOVE) ? AbilityReturn.CanSelectAndFollow : AbilityReturn.Failed;
    }

    /// <summary>
    /// When no stack is active, any assigned path is hidden and cancelled instead of highlighting
    /// moves.
    /// </summary>
    public override void Highlight(GameUIController ui)
    {
        ArmyController army = ui.SelectedUnit().GetComponent<ArmyController>();
        if(army.SomeActive())
            base.Highlight(ui);
        else if(army.SelectedPath != null)
        {
            ui._pathController.HidePath();
            army.Cancel();
        }
    }

    /* perform actual move. if moving to adjacent portal - teleport actually */
    public AbilityReturn DoMove(MovingUnitController unit, Path path, GameUIController ui, GameUIController.ActionHandler onFinished = null)
    {
        if(unit == null || path == null || unit.Moves < 1)
            return AbilityReturn.Failed;
        ArmyController army = unit.gameObject.GetComponent<ArmyController>();
        if (!army.SomeActive())
            return AbilityReturn.Failed;
        MoveAction action = new MoveAction(unit, path);
        if (!action.CanMove())
            return AbilityReturn.CanDeselect; //sieged town
        GameObjectController obj = unit.Hex ? unit.Hex.BasedBy : null;
        if(obj)
        {
            WorldUIController aui = ui.GetComponent<WorldUIController>();
            TownController town = obj.GetComponent<TownController>();
            if (town)
                aui.SelectTown(null, false);
        }
        // Inactive stacks become a new army left on the hex, so only the active stacks move.
        if(!army.AllActive()) //if not all are active - make new army moving from rest
            army.SplitByActive();
        PortalController portal = obj as PortalController;
        // The move counts as a teleport when the path's second node is the portal's target.
        bool teleporting = portal != null && portal.GetTarget() == path.Get(1); /* path had been assigned when clicked adjacent portal */
        if (teleporting && !portal.CanTeleport(unit as ArmyController))
            return AbilityReturn.Failed;
        ui.SetAction(action, onFinished);
        if (teleporting)
            portal.OnMovedOn(unit);
        // A cost of 3 with 5 moves left returns CanSelectAndFollow; a cost of 5 returns Finished.
        bool hasMovesLeft = path.GetMoveCost() < unit.Moves;
        return hasMovesLeft ? AbilityReturn.CanSelectAndFollow : AbilityReturn.Finished;
    }

    public override AbilityReturn DoAction(GameObject selection, GameUIController ui)
    {
        return ui.SelectedUnit() ? DoMove(ui.SelectedUnit(), ui.SelectedUnit().SelectedPath, ui) : AbilityReturn.Failed;
    }
}

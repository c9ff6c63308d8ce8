/// Implements unit action in a battle menu.
public class UnitAbility : Ability
{
	/// Ctor.
	public UnitAbility ()
	{
	}

	/// Gets a range for the ability.
	public virtual int GetRange (GameObjectController unit)
	{
		return 0;
	}

	/// Highlights attack info.
	public override void Highlight (GameUIController ui)
	{
		var unit = ui.SelectedUnit ();
		if (unit && !ui.IsActionInProgress ()) {
			ui._pathController.ShowPath (ui, unit, unit.SelectedPath);
			// Hex radius is moves divided by cost, plus one for the current hex, e.g. 7 moves at
			// cost 3 gives 3.
			ui._playground.HighlightHexes (unit.Hex, unit.Moves / ui._playground.HexMoveCost () + 1);
			HexagonController rangeHex = unit.Hex;
			// The range is shown from the path's end for melee moves, and from the unit's own hex
			// for ranged shots.
			if (unit.SelectedPath != null && unit.SelectedPath._type != Path.PathType.RANGED) {
				rangeHex = unit.SelectedPath.LastHex ();
			}
			ui._playground.HighlightRange (rangeHex, GetRange (unit));
		} else {
			ui.HighlightNothing ();
		}
	}
}

/*
 * Receives army list events: clicks with a long-press flag, drag start, moves between indexes, and
 * unit swaps.
 */
using static ArmyController;

public interface IArmyAdapterListener
{
	void OnClickItem(ArmyUnit unit, bool isLong);
	void OnDragStart();
	void OnMoveUnit(ArmyUnit unit, int from, int to);
	void OnSwapUnits(ArmyUnit srcUnit, ArmyUnit dstUnit);
}

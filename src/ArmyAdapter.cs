/*
 * Binds an army's units to the slot children of this object and turns drag-and-drop gestures into
 * army changes. Each result goes to one listener, which can be replaced. SetArmy rebuilds one unit
 * item for each non-null unit, under the slot with the same index. MoveItem and SwapItems remove
 * units from the source army and set them into the target army by slot index, then notify the
 * listener. The source army is read from the source slot's UnitSlot, so a drag may come from an
 * army other than the one shown here.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmyAdapter : DragAndDrop.Adapter
{
	private ArmyController		_army;
	private IArmyAdapterListener		_listener = null;
	
	public ArmyController GetArmy() { return _army; }

	/// <summary>
	/// The slot index is the child order, so the index must be below the child count.
	/// </summary>
	public DragAndDrop.Slot GetSlot(int index)
	{
		return transform.GetChild(index).GetComponent<DragAndDrop.Slot>();
	}

	private void Clear()
	{
		// Destroys each slot's contents but keeps the slots, so SetArmy and GetSlot can still
		// reach them by index.
		foreach (Transform child in transform) UnityHelper.DestroyChildren(child.transform);
	}
	
	public void SetArmy(ArmyController army, IRayCastTargets targets = null, bool enableActivation = false)
	{
		Clear();
		_army = army;
		if (_army == null) return;
		List<ArmyController.ArmyUnit> units = _army.GetUnits();
		// Unit i goes into child i, so the army must not hold more units than there are slots.
		for (int i = 0; i < units.Count; ++i)
		{
			if (units[i] == null) continue;
			ArmyPanel.UnitItem item = ArmyPanel.UnitItem.Create(
				units[i], transform.GetChild(i), this, enableActivation);
			if (targets != null) item.SetRaycastTargets(targets);
		}
	}

	public void SetListener(IArmyAdapterListener listener)
	{
		_listener = listener;
	}

	public void ClickItem(ArmyController.ArmyUnit unit)
	{
		if (_army == null) return;
		if (_listener != null) _listener.OnClickItem(unit, false);
	}

	public override void OnDragStart(DragAndDrop.Item item)
	{
		if (_listener != null) _listener.OnDragStart();
	}

    public override void MoveItem(DragAndDrop.Item item, DragAndDrop.Slot srcSlot, DragAndDrop.Slot dstSlot)
    {
		base.MoveItem(item, srcSlot, dstSlot);
		UnitSlot unitSlot = srcSlot.GetComponent<UnitSlot>();
		ArmyController army = unitSlot.GetArmy();
		// Removal runs after the base move and uses the source slot's army, which can differ from
		// _army.
		ArmyController.ArmyUnit unit = army.RemoveUnit(srcSlot.GetIndex());
		_army.SetUnit(unit, dstSlot.GetIndex());
		if (_listener != null) _listener.OnMoveUnit(unit, srcSlot.GetIndex(), dstSlot.GetIndex());
	}

	public override void SwapItems(
		DragAndDrop.Item srcItem, DragAndDrop.Slot srcSlot, DragAndDrop.Item dstItem, DragAndDrop.Slot dstSlot)
	{
		ArmyController srcArmy = srcSlot.GetComponent<UnitSlot>().GetArmy();
		ArmyController.ArmyUnit srcUnit = srcArmy.RemoveUnit(srcSlot.GetIndex());
		ArmyController.ArmyUnit dstUnit = _army.RemoveUnit(dstSlot.GetIndex());
		ArmyController.ArmyUnit joinedUnit = null;
		// If the destination unit absorbs the source unit, the dragged item is destroyed and only
		// the merged unit is put back. Otherwise the two units trade slots, each going into the
		// other's army.
		if (dstUnit._desc.AddUnit(srcUnit._desc))
		{
			srcItem.OnEndDrag(null);
			srcItem.transform.SetParent(null);
			Destroy(srcItem.gameObject);
			_army.SetUnit(dstUnit, dstSlot.GetIndex());
			joinedUnit = dstUnit;
		}
		else
		{
			base.SwapItems(srcItem, srcSlot, dstItem, dstSlot);
			srcArmy.SetUnit(dstUnit, srcSlot.GetIndex());
			_army.SetUnit(srcUnit, dstSlot.GetIndex());
			joinedUnit = srcUnit;
		}
		// The listener gets both units either way; after a merge srcUnit is no longer placed in
		// any army.
		if (_listener != null) _listener.OnSwapUnits(srcUnit, dstUnit);
	}
	
	public void OnLongClick(ArmyPanel.UnitItem item)
	{
		if (_listener != null) _listener.OnClickItem(item.GetUnit(), true);
	}
}

/// <summary>
/// An army slot; its army is the one of the ArmyAdapter above it.
/// </summary>
public class UnitSlot : DragAndDrop.Slot
{
	public ArmyController GetArmy() { return GetComponentInParent<ArmyAdapter>().GetArmy(); }
}

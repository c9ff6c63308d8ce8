using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a stack of two or more was moved to an empty slot: the slider picks how many units
/// stay at the destination, and a click on the blocker sends the rest back to the source slot.
/// </summary>
public class SplitBarController : MonoBehaviour, IArmyAdapterListener
{
	public ArmyPanelController		_armyPanel;
	public ArmyPanel.SplitBar		_bar;
	public Button					_blocker;

	private int		_count;
	private int		_from;
	private int		_to;

	public void Show(UnitStats unit, int from, int to)
	{
		_count = unit.GetCount();
		_from = from;
		_to = to;
		_bar.SetCount(_count);
		_bar.Show();
		_blocker.onClick.AddListener(OnConfirm);
		_blocker.gameObject.SetActive(true);
	}

	public void Hide()
	{
		_bar.Hide();
		_blocker.onClick.RemoveListener(OnConfirm);
		_blocker.gameObject.SetActive(false);
	}

	public void OnConfirm()
	{
		ArmyController army = _armyPanel.GetArmy();
		_armyPanel.HideSplitBar();
		army.SplitUnits(_to, _from, _count - _bar.GetCount());
	}

	// IArmyAdapterListener

	public void OnClickItem(ArmyController.ArmyUnit unit, bool isLong)
	{
	}

	public void OnDragStart()
	{
	}

	// Another move changes the slots, so the pending split is dropped and the stack stays whole.
	public void OnMoveUnit(ArmyController.ArmyUnit unit, int from, int to)
	{
		_armyPanel.HideSplitBar();
	}

	public void OnSwapUnits(ArmyController.ArmyUnit srcUnit, ArmyController.ArmyUnit dstUnit)
	{
		_armyPanel.HideSplitBar();
	}
}

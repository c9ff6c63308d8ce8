/*
 * Shows one unit bar per army slot, taken from this object's children in order, together with a
 * blocker button. A click on the blocker asks the army panel to hide the bars. Show and Hide are
 * guarded by _isVisible, so the blocker listener is added and removed once per cycle. While the
 * bars are up, the panel routes slot events here: a click closes the bars, and a move or swap
 * refreshes every bar from the panel's current army.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArmyBarsController : MonoBehaviour, IArmyAdapterListener
{
    public ArmyPanelController		_armyPanel;
    public Button					_blocker;
	
	private UnityEngine.Events.UnityAction				_listener = null;
	private List<ArmyPanel.UnitBar>						_bars = new List<ArmyPanel.UnitBar>();
	private bool										_isVisible = false;

    private void Awake()
    {
        foreach (Transform child in transform)
        {
            _bars.Add(child.GetComponent<ArmyPanel.UnitBar>());
        }
		// The same delegate instance is kept so that RemoveListener in Hide matches the one added
		// in Show.
		_listener = new UnityEngine.Events.UnityAction(_armyPanel.HideUnitBars);
    }

    public bool IsVisible() { return _isVisible; }
	
	public void Show()
	{
		if (_isVisible) return;
		_isVisible = true;
        _blocker.onClick.AddListener(_listener);
        _blocker.gameObject.SetActive(true);
		foreach (var bar in _bars) bar.Show();
	}
	
	public void Hide()
	{
		if (!_isVisible) return;
		_isVisible = false;
        _blocker.onClick.RemoveListener(_listener);
        _blocker.gameObject.SetActive(false);
		foreach (var bar in _bars) bar.Hide();
	}

    public void SetArmy(ArmyController army)
    {
		// Needs at least MaxUnitCount bar children; a null army passes null to every bar.
		for (int i = 0; i < ArmyController.MaxUnitCount; ++i)
        {
			UnitStats unit = army ? army.GetUnit(i) : null;
            ArmyPanel.UnitBar bar = _bars[i];
            bar.SetUnit(unit);
        }
    }
	
	private void UpdateBars()
	{
		ArmyController army = _armyPanel.GetArmy();
		for (int i = 0; i < ArmyController.MaxUnitCount; ++i)
        {
            ArmyPanel.UnitBar bar = _bars[i];
			// Unlike SetArmy, an empty slot hides its bar instead of passing it null. This reads
			// the panel's army, which must be set.
			UnitStats unit = army.GetUnit(i);
			if (unit != null)
			{
				bar.SetUnit(unit);
				if (!bar.IsVisible()) bar.Show();
			}
			else
			{
				if (bar.IsVisible()) bar.Hide();
			}
		}
	}
	
	// IArmyAdapterListener
	
	public void OnClickItem(ArmyController.ArmyUnit unit, bool isLong)
	{
		_listener.Invoke();
	}
	
	public void OnDragStart()
	{
	}
	
	public void OnMoveUnit(ArmyController.ArmyUnit unit, int from, int to)
	{
		UpdateBars();
	}
	
	public void OnSwapUnits(ArmyController.ArmyUnit srcUnit, ArmyController.ArmyUnit dstUnit)
	{
		UpdateBars();
	}
}

/*
 * Panel for the selected army's slots that hosts three overlays: unit bars, a split bar and
 * extended unit stats. Each overlay opens through ActivateListener, which hands the slot adapter's
 * events to that overlay, activates every unit, hides the rest of the GUI and disables the panel's
 * buttons. The matching hide call goes through DeactivateListener, which gives the events back to
 * the panel. As its own listener, the panel toggles unit activation on clicks and offers a split
 * after a move.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArmyPanelController : PanelController, IRayCastTargets, IArmyAdapterListener
{
	public ArmyStatsController		_armyStats;
    public ArmyBarsController		_armyBars;
	public SplitBarController		_splitBar;
	public Button					_cancel;
	public Button					_formation;
	public Button					_movement;
	public Text						_movementValue;
	public Text						_movementMax;

	private ArmyAdapter		_adapter;

	public override void Awake()
	{
		base.Awake();
		// Requires a child named "slots" that carries an ArmyAdapter.
		_adapter = transform.Find("slots").GetComponent<ArmyAdapter>();
		_adapter.SetListener(this);
	}

	public void SetRaycastTargets(bool value)
	{
		_adapter.SetSlotsRaycastTargets(value);
	}

    public void SetArmy(ArmyController army)
	{
		// Passes itself as the raycast target source and enables activation on the unit items.
		_adapter.SetArmy(army, this, true);
        _armyBars.SetArmy(army);
	}
	
	public ArmyController GetArmy() { return _adapter.GetArmy(); }
	
	private void ActivateListener(IArmyAdapterListener listener, bool deactivateMovement)
	{
		_adapter.SetListener(listener);
		_adapter.GetArmy().ActivateAll();
		_gui.HideUserInterface();
		_cancel.interactable = false;
		_formation.interactable = false;
		// Movement stays usable only while the unit bars are shown; the split bar and stats pass
		// true.
		if (deactivateMovement) _movement.interactable = false;
	}
	
	private void DeactivateListener()
	{
		// Listeners are not stacked: any hide call hands events back to the panel, even if another
		// overlay opened in between.
		_adapter.SetListener(this);		
		_gui.ShowUserInterface();
		_cancel.interactable = true;
		_formation.interactable = true;
		_movement.interactable = true;
	}
    
    public void OnShowUnitBars()
    {
		if (!_armyBars.IsVisible()) ShowUnitBars();
		else HideUnitBars();
    }

    public void ShowUnitBars()
    {
        _armyBars.Show();
		ActivateListener(_armyBars, false);
	}

    public void HideUnitBars()
    {
        _armyBars.Hide();
		DeactivateListener();
    }
	
	private void ShowSplitBar(UnitStats unit, int from, int to)
	{
		_splitBar.Show(unit, from, to);
		ActivateListener(_splitBar, true);
	}
	
	public void HideSplitBar()
	{
		_splitBar.Hide();
		DeactivateListener();
	}

	public void OnShowExtendedInfo()
	{
		// Shows the army's main unit, so an army must be set.
		ShowExtendedInfo(_adapter.GetArmy().GetMainUnit());
	}

	public void ShowExtendedInfo(UnitStats unit)
	{
		ActivateListener(_armyStats, true);
		_armyStats.Open(unit);
	}
	
	public void HideExtendedInfo()
	{
		_armyStats.Close();
		DeactivateListener();
	}
	
	public void Deselect()
	{
		WorldUIController wc = transform.parent.GetComponent<WorldUIController>();
		wc.SelectUnit(null, false);
		wc.SelectTown(null, false);
	}

    public void OnChangeResolution(Vector2 resolution)
    {
        _armyStats.GetComponent<RectTransform>().sizeDelta = resolution;
    }

	public void Update()
	{
		ArmyController army = _adapter.GetArmy();
		if (army == null) return;
		// The movement text is hidden unless some unit is active, but it is rewritten every frame
		// either way.
		bool someActive = army.SomeActive();
		_movementValue.gameObject.SetActive(someActive);
		_movementMax.gameObject.SetActive(someActive);
		_movementValue.text = army.Moves.ToString();
		_movementMax.text = "/" + army.GetMaxMoves().ToString();
	}
	
	// IArmyAdapterListener
	
	public void OnClickItem(ArmyController.ArmyUnit unit, bool isLong)
	{
		ArmyController army = _adapter.GetArmy();
		// A long click activates all units and shows the clicked unit's stats. A short click on an
		// active unit while all are active calls DeactivateOthers. Any other short click passes
		// the negated active flag to ActivateUnit.
		if (isLong)
		{
			army.ActivateAll();
			ShowExtendedInfo(unit._desc);
		}
		else if (unit._isActive && army.AllActive())
		{
			army.DeactivateOthers(unit);
		}
		else
		{		
			army.ActivateUnit(unit, !unit._isActive);
		}
	}
	
	public void OnDragStart()
	{
	}
	
	public void OnMoveUnit(ArmyController.ArmyUnit unit, int from, int to)
	{
		if (!unit._isActive) unit._isActive = true;
		// A moved stack of more than one opens the split bar, passing the move's source and target
		// slot indices.
		if (unit._desc.GetCount() > 1)
		{
			ShowSplitBar(unit._desc, from, to);	
		}
	}
	
	public void OnSwapUnits(ArmyController.ArmyUnit srcUnit, ArmyController.ArmyUnit dstUnit)
	{
	}
}

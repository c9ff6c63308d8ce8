/*
 * Hosts a unit stats window that is created once in Awake and parented here, shown with a blocker
 * button whose click closes the window. Closing the window calls the panel's HideExtendedInfo,
 * which runs Close here to remove the blocker listener and deactivate this object. While it is
 * open, clicks on army slots switch the unit being shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmyStatsController : MonoBehaviour, IArmyAdapterListener
{
	public ArmyPanelController		_armyPanel;
    public Button					_blocker;

	private UnitStatsWindow				_statsWindow = null;
	private UnityEngine.Events.UnityAction	_listener = null;
    
    public void Awake()
    {
        _statsWindow = UnitStatsWindow.Create(null, () =>
        {
            _armyPanel.HideExtendedInfo();
        }, false);
		_statsWindow.transform.SetParent(transform);
        _statsWindow.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        // Starts hidden; Open activates it.
        gameObject.SetActive(false);
		// Kept so that Close removes the same delegate that Open added.
		_listener = new UnityEngine.Events.UnityAction(_statsWindow.Close);
    }
	
	public void OnClose()
	{
		_statsWindow.Close();
	}
    
    public void Open(UnitStats unit)
    {
        _blocker.onClick.AddListener(_listener);
        _blocker.gameObject.SetActive(true);
        gameObject.SetActive(true);
        _statsWindow.SetUnit(unit);
        _statsWindow.Open();
    }
    
    public void Close()
    {
        _blocker.onClick.RemoveListener(_listener);
        _blocker.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    
	// IArmyAdapterListener
	
	public void OnClickItem(ArmyController.ArmyUnit unit, bool isLong)
	{
        _statsWindow.SetUnit(unit._desc);
	}
	
	public void OnDragStart()
	{
	}
	
	public void OnMoveUnit(ArmyController.ArmyUnit unit, int from, int to)
	{
	}
	
	public void OnSwapUnits(ArmyController.ArmyUnit srcUnit, ArmyController.ArmyUnit dstUnit)
	{
	}
}

/*
 * Kingdom panel that lists a player's armies. RecreateArmies destroys every existing row under the
 * layout and then instantiates one army row per transform in the player's army list. It passes
 * each row the layout and the panel's UI so the row can parent and wire itself.
 */
using UnityEngine;
using KingdomPanel;


//
// Кингдомка
//
public class KingdomPanelController : PanelController
{
    public override void Awake()
    {
        base.Awake();
        _armyItems = transform.Find("armyItems").Find("layout");
    }


    public void RecreateArmies(PlayerController player)
    {
        foreach (Transform child in _armyItems)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform army in player._armies)
        {
            AddArmy(army);
        }
    }


    private void AddArmy(Transform army)
    {
        GameObject armyItem = (GameObject)Instantiate(Resources.Load("gui/kingdomPanel/armyPrefab"));
        ArmyItemController script = armyItem.GetComponent<ArmyItemController>();
        script.SetArmy(army, _armyItems, _gui);
    }


    private Transform _armyItems;
}

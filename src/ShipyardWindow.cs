/*
 * Offers the visiting player a ship for a fixed amount of gold. Buying with enough gold charges
 * it, orders the ship and closes the window. Without enough gold, the price items are marked and
 * the window stays open.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipyardWindow : ModalWindow {
    public Transform _resources;

    private PlayerController _visitor;
    private ShipyardController _shipyard;
    /// <summary>
    /// The ship's price, shown in the resource panel and charged on purchase.
    /// </summary>
    private int _gold = 100;

    public ShipyardWindow() {
    }

    public static ShipyardWindow Create(ShipyardController shipyard, PlayerController visitor) {
        var modal = UnityHelper.CreatePrefab("gui/modals/shipyardWindowPrefab", null, null);
        var window = modal.GetComponent<ShipyardWindow>();
        window._visitor = visitor;
        window._shipyard = shipyard;
        PanelItemResource.Create(window._resources, "gold", window._gold, null);
        return window;
    }

    public void OnPurchase() {
        // For example, with 60 gold against the price of 100, every resource item is marked as
        // lacking and nothing is charged.
        if (_visitor.GetGold() < _gold) {
            foreach (Transform child in _resources) {
                var panelItem = child.GetComponent<PanelItemResource>();
                panelItem.InsufficienceResource("gold", _visitor.GetGold());
            }
            return;
        }
        // Gold is taken before the shipyard is asked for the ship.
        _visitor.AddGold(-_gold);
        _shipyard.PurchaseShip();
        Close();
    }

    public void OnClose() {
        Close();
    }
}

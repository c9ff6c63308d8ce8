/*
 * Asks whether to move a town, showing the text, gold price and number of turns. Buying refreshes
 * the town panel and closes the window. Otherwise a lack-of-resources effect plays on the price.
 */
using UnityEngine;
using UnityEngine.UI;
using FX;

public class TownMigrateModal : ModalWindow {
    public Text _text;
    public Text _price;
    public Text _turns;
    public Button _button;
    private TownPanelController _panel; 
    private TownController _town;

    public TownMigrateModal() {
    }

    public static TownMigrateModal Create(TownPanelController panel) {
        var modal = CreateModal<TownMigrateModal>("townMigrateModal");
        var town = panel.GetTown();
        var status = TownStatsProvider.GetStatus((int)town.GetStatus());
        var migrateStatus = TownStatsProvider.GetMigrationStatus();
        var faction = town.GetOwner().GetFaction();

        modal._panel = panel;
        modal._town = town;
        modal._mainText.text = Localization.Get("$GUI_TOWN_MIGRATION_LABEL", town);
        modal._text.text = Localization.Get("$GUI_TOWN_MIGRATION_INFO");
        modal._price.text = migrateStatus._gold.ToString();
        modal._turns.text = migrateStatus.GetDuration(town).ToString();
        // When migration is not possible the button is only tinted grey, so it can still be
        // pressed, and OnMigrate then handles the refused purchase.
        modal._button.image.color = town.CanMigrate() ? Color.white : new Color(0.9f, 0.9f, 0.9f);

        return modal;
    }

    public void OnMigrate() {
        // The town decides whether the purchase goes through; a refusal leaves the window open.
        if (_town.BuyMigrate()) {
            _panel.Refresh();
            Close();
        } else {
            IntervalEffect.Create<InsufficientResourcesEffect>(_price.gameObject);
        }
    }

    public override void Close() {
        base.Close();
    }
}

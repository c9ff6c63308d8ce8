/*
 * Shows what the town's next level brings: its price, turns, the units it unlocks and its visible
 * improvements. Upgrading charges through the town, refreshes the panel and closes the window. A
 * failed purchase flashes the price, and demo builds stop at a set level.
 */
using UnityEngine;
using UnityEngine.UI;
using FX;

public class TownUpgradeModal : ModalWindow {
    public Text _price;
    public Text _turns;
    public Button _buttonUpgrade;
    public Transform _unitSlots;
    public Transform _improvementsSlots;
    private TownPanelController _panel; 
    private TownController _town;

    public TownUpgradeModal() {
    }

    public static TownUpgradeModal Create(TownPanelController panel) {
        var modal = CreateModal<TownUpgradeModal>("townUpgradeModal");
        var town = panel.GetTown();
        var status = TownStatsProvider.GetStatus((int)town.GetStatus());
        // Price, turns and effects all come from the next level, not the current one.
        var statusNext = TownStatsProvider.GetStatus((int)town.GetStatus().Next());
        
        modal._panel = panel;
        modal._town = town;

        modal._mainText.text = Localization.Get("$GUI_TOWN_UPGRADE_LABEL", town);
        modal._price.text = statusNext._gold.ToString();
        modal._turns.text = statusNext.GetDuration(town).ToString();
        // A town that cannot upgrade only gets a grey tint; the button stays pressable.
        modal._buttonUpgrade.image.color = town.CanUpgrade() ? Color.white : new Color(0.9f, 0.9f, 0.9f);

        // Units are listed for the next level, one above the current status value.
        var index = (int)town.GetStatus() + 1;
        var units = UnitStatsProvider.GetUnitNamesList(town.GetFaction(), index);
        for (int i = 0; i < units.Count; i++) {
            // One slot per unit: the slot container needs at least as many children as units, and
            // slots beyond that are left as they are.
            var child = modal._unitSlots.GetChild(i);
            child.gameObject.SetActive(true);
            var icon = child.Find("icon").GetComponent<Image>();
            icon.sprite = UnityHelper.LoadSprite("icons/units/" + units[i]);
        }

        foreach (var effect in statusNext._upgradeEffects) {
            // Effects not marked for display are left out of the improvement list.
            if (!effect._guiVisible) continue;
            var sprite = UnityHelper.LoadSprite("icons/buildings/" + effect._name);
            Modal.AdvancedHintItem.Create(modal._improvementsSlots, effect.GetTitle(), effect.GetInfo(), sprite);
        }
        
        return modal;
    }

    public void OnUpgrade() {
        // In the demo build, towns at Town or higher cannot upgrade. A hint with no timeout is
        // shown instead, and nothing is charged.
        if (BuildConfiguration._gameVersion == GameVersion.Demo && _town.GetStatus() >= TownController.Status.Town) {
            var position = Modal.HintableItem.GetPositionOnCanvas(_buttonUpgrade.transform, new Vector2(0.5f, 0.5f));
            Modals.Open(Modal.SimpleHint.Create(Localization.Get("$GUI_RESTRICTION_DEMO"), position, 0f));
            return;
        }

        // A refused purchase keeps the window open and flashes the price.
        if (_town.BuyUpgrade()) {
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

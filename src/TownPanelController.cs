/*
 * Drives the town screen. Awake finds its parts by fixed child names, and SetTown fills the
 * recruit list, the spells and the construction buttons for one town. The upgrade and migrate
 * handlers open confirm or hint windows depending on what the town is building. Show and Hide
 * switch the blockers, the world interface and camera panning on and off as a pair. Refresh only
 * redraws the two construction buttons, which is what CancelConstruction uses after a successful
 * cancel.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

public class TownPanelController : PanelController
{
    private TownController _town;

    private Transform _units;

    private Transform _unitsLayout;

    private Transform _spells;

    private TownPanel.ConstructionButton _upgrade;

    private TownPanel.ConstructionButton _migrate;

    private Image _unitsBookmark;

    private Image _spellsBookmark;

    private Image _label;

    private Text _noUnitsText;

    private Text _blocker;

    private Text _blockerBack;

    public TownController GetTown()
    {
        return _town;
    }

    public override void Awake()
    {
        base.Awake();
        // Every lookup assumes the child exists under this exact name. If one is missing, the next
        // call on the null result throws.
        Transform rightSide = transform.Find("rightSide");
        _units = rightSide.Find("units");
        _unitsLayout = _units.Find("layout");
        _spells = rightSide.Find("spells");
        _noUnitsText = _units.Find("noUnits").GetComponent<Text>();
        Transform bookmarks = rightSide.Find("bookmarks");
        _unitsBookmark = bookmarks.Find("bookmarkUnits").GetComponent<Image>();
        _spellsBookmark = bookmarks.Find("bookmarkSpells").GetComponent<Image>();
        Transform leftSide = transform.Find("leftSide");
        _upgrade = leftSide.Find("upgrade").GetComponent<TownPanel.ConstructionButton>();
        _migrate = leftSide.Find("migrate").GetComponent<TownPanel.ConstructionButton>();
        _label = leftSide.Find("label").GetComponent<Image>();
        _blocker = transform.Find("blocker").GetComponent<Text>();
        _blockerBack = transform.Find("blockerBack").GetComponent<Text>();
    }

    public override void Show()
    {
        base.Show();
        // The blocker texts are made raycast targets only while the panel is shown, and Hide turns
        // this off again.
        _blocker.raycastTarget = true;
        _blockerBack.raycastTarget = true;
        // The world interface is hidden only for a human current player, and Hide checks the same
        // condition before showing it again.
        if (_gui.CurrentPlayer().IsHuman())
        {
            _gui.HideUserInterface();
        }
        CameraController.GetCamera().EnablePanning(false);
    }

    public override void Hide()
    {
        // Hiding leaves the spells tab active, though SetTown switches back to units for the next
        // town.
        SwitchBookmarks(false);
        if (_gui.CurrentPlayer().IsHuman())
        {
            _gui.ShowUserInterface();
        }
        _blocker.raycastTarget = false;
        _blockerBack.raycastTarget = false;
        base.Hide();
        CameraController.GetCamera().EnablePanning(true);
    }

    private void BuyUnit(TownPanel.UnitItem unitItem)
    {
        Town.Unit unit = unitItem.GetUnit();
        // On a failed purchase, the army flag is animated if the garrison has no room, and the row
        // flashes whichever of gold or production is short.
        if (!_town.BuyUnit(unit))
        {
            if (!_town.HasPlaceInGarrison(unit))
            {
                _town.GetArmy().AnimateFlag();
            }
            PlayerController playerController = _gui.CurrentPlayer();
            unitItem.InsufficienceResources(playerController.GetGold());
        }
    }

    private void UpdateUnits()
    {
        int status = (int)_town.GetStatus();
        // Status 0 shows the no-units text, yet units with level 0 are still listed.
        _noUnitsText.gameObject.SetActive(status == 0);
        foreach (Transform item in _unitsLayout)
        {
            item.gameObject.SetActive(false);
        }
        int shownCount = 0;
        ReadOnlyCollection<Town.Unit> producedUnits = _town.GetProducedUnits();
        // Produced units are walked from last to first and placed into consecutive prebuilt rows,
        // skipping any whose level is above the town status. The layout must have at least as many
        // rows as units shown.
        for (int i = producedUnits.Count - 1; i >= 0; i--)
        {
            if (producedUnits[i]._level > status)
            {
                continue;
            }
            Transform child = _unitsLayout.GetChild(shownCount);
            child.gameObject.SetActive(true);
            TownPanel.UnitItem unitItem = child.GetComponent<TownPanel.UnitItem>();
            // Each closure captures its own unitItem, so each button buys its own unit.
            unitItem.Set(_town.GetFaction(), _town, producedUnits[i], delegate
            {
                BuyUnit(unitItem);
            });
            shownCount++;
        }
        RectTransform layoutRect = _unitsLayout.GetComponent<RectTransform>();
        // The layout is 155 tall per row plus 50, so three units give a height of 515.
        layoutRect.sizeDelta = new Vector2(layoutRect.sizeDelta.x, shownCount * 155f + 50f);
    }

    private void UpdateSpells()
    {
        // The slots of spell levels 1 to 3 are emptied before refilling.
        for (int i = 1; i < 4; i++)
        {
            Transform level = _spells.Find("level" + i);
            foreach (Transform slot in level)
            {
                UnityHelper.DestroyChildren(slot);
            }
        }
        int status = (int)_town.GetStatus();
        ReadOnlyCollection<MagicAbility> spells = _town.GetSpells();
        foreach (MagicAbility spell in spells)
        {
            if (spell.Level <= status)
            {
                Transform level = _spells.Find("level" + spell.Level);
                foreach (Transform slot in level)
                {
                    // Each allowed spell takes the first empty slot of its level's group. If every
                    // slot there is taken, the spell is not shown.
                    if (slot.childCount <= 0)
                    {
                        Modal.SpellItem.Create(slot, spell);
                        break;
                    }
                }
            }
        }
    }

    public void SetTown(TownController town)
    {
        _town = town;
        if (town == null)
        {
            // A null town is stored and nothing else is updated.
            return;
        }
        // The label sprite is loaded by the status enum's name under gui/labels.
        _label.sprite = Resources.Load("gui/labels/" + _town.GetStatus(), typeof(Sprite)) as Sprite;
        UpdateUnits();
        UpdateSpells();
        OnShowUnits();
        Refresh();
    }

    private void OnCancelConstruction()
    {
        Modals.Open(YesNoWindow.Create(Localization.Get("$GUI_TOWN_CANCEL_CONSTRUCTION_QUESTION"), delegate
        {
            CancelConstruction();
        }, null, string.Empty, true));
    }

    public void OnUpgrade()
    {
        Town.Upgrade upgrade = _town.GetConstruction() as Town.Upgrade;
        // An upgrade in progress is offered for cancelling. Any other construction gets a hint to
        // cancel it first, and a town with no next status does nothing.
        if (upgrade != null)
        {
            OnCancelConstruction();
        }
        else if (_town.IsUnderConstruction())
        {
            _upgrade.ShowHint(Localization.Get("$GUI_TOWN_CANCEL_MIGRATION_FIRST"));
        }
        else
        {
            if (!_town.GetStatus().HasNext())
            {
                return;
            }
            Modals.Open(TownUpgradeModal.Create(this));
        }
    }

    public void OnMigrate()
    {
        Town.Migration migration = _town.GetConstruction() as Town.Migration;
        // The order matters here. A running migration is offered for cancelling even when
        // migration is otherwise impossible. An impossible migration plays the wrong sound before
        // any other construction is considered.
        if (migration != null)
        {
            OnCancelConstruction();
        }
        else if (!_town.IsMigrationPossible())
        {
            AudioManager.Play(AudioSound.Wrong, null);
        }
        else if (_town.IsUnderConstruction())
        {
            _migrate.ShowHint(Localization.Get("$GUI_TOWN_CANCEL_CONSTRUCTION_FIRST"));
        }
        else
        {
            Modals.Open(TownMigrateModal.Create(this));
        }
    }

    public void Refresh()
    {
        _upgrade.Refresh(_town);
        _migrate.Refresh(_town);
    }

    private void SwitchBookmarks(bool showUnits)
    {
        _units.gameObject.SetActive(showUnits);
        _spells.gameObject.SetActive(!showUnits);
        // The inactive bookmark is tinted 0.8 grey.
        _unitsBookmark.color = (showUnits ? Color.white : new Color(0.8f, 0.8f, 0.8f));
        _spellsBookmark.color = ((showUnits) ? new Color(0.8f, 0.8f, 0.8f) : Color.white);
    }

    public void OnShowUnits()
    {
        SwitchBookmarks(true);
    }

    public void OnShowSpells()
    {
        SwitchBookmarks(false);
    }

    public void CancelConstruction()
    {
        // The buttons are redrawn only when the town reports that the cancel succeeded.
        if (_town.CancelConstruction())
        {
            Refresh();
        }
    }
}

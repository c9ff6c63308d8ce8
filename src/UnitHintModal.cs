/*
 * A floating hint that follows a battle unit, showing its lives, level, attack type, action points
 * and spell effects. Fortifications show a town icon and their name instead. The hint follows the
 * unit each frame, closes once the unit is gone, and never blocks input.
 */
using UnityEngine;
using UnityEngine.UI;
using Modal;

public class UnitHintModal : HintModal {
    public Image _bar;
    public Text _levelText;
    public Transform _actions;
    public Transform _enchantments;
    private BattleUnitController _unit;
    private UnitStats _stats;

    public UnitHintModal() {
    }

    public static UnitHintModal Create(BattleUnitController unit) {
        var stats = unit.GetUnitStats();
        var modal = CreateModal<UnitHintModal>("unitHintModalPrefab");
        modal._stats = unit._stats;
        modal._unit = unit;
        int lives = unit.GetLives();
        int maxLives = unit.GetMaxLives();
        // For example, 3 of 12 lives shows "3/12" and fills a quarter of the bar.
        modal._mainText.text = lives + "/" + maxLives;
        modal._bar.fillAmount = (float)lives / maxLives;

        if (stats.GetUnitType() != UnitStats.Type.FORTIFICATION) {
            // The level goes in the info text, and the attack type picks the icon.
            modal._infoText.text = unit.GetUnitStats().Level.ToString();
            modal._icon.sprite = UnityHelper.LoadSprite("icons/other/attack_" + stats.GetAttackType());
            modal.SetActions(unit);
            modal.SetEnchantments(stats);
        } else {
            modal._icon.sprite = UnityHelper.LoadSprite("icons/other/icon_town");
            // Fortifications have no level, so the info text shows the object's name with its
            // first letter raised, and the level label is hidden.
            modal._infoText.text = UnityHelper.MakeUpperFirstChar(unit.name);
            modal._levelText.gameObject.SetActive(false);
        }        
        return modal;
    }

    protected override void Update() {
        base.Update();

        // Destroyed units compare equal to null in Unity, so the hint closes once when its unit
        // goes away.
        if (_unit == null) {
            if (!_isClosing) Close();
            return;
        }

        // Stays anchored half a unit above the unit, converted to canvas coordinates each frame.
        transform.localPosition = Modals.GetAnchoredPosition(_unit.transform.position + new Vector3(0f, 0.5f, 0f), new Vector2(0.5f, 0.5f));
    }

    public override bool IsBlocking() {
        return false; // units in the battle don't block the screen
    }

    private void SetEnchantments(UnitStats stats) {
        foreach (var passive in stats.Passives) {
            var priority = passive._source.GetPriority();
            // Only passives that come from spells are listed as enchantments.
            if (priority == PassiveAbility.Priority.Spell || priority == PassiveAbility.Priority.Spell_External)
                UnitEnchantmentItem.Create(passive, _enchantments);
        }
    }

    private void SetActions(BattleUnitController unit) {
        int index = 0;
        int actionPoints = unit.GetActionPoints(0);
        int maxPoints = unit.GetMaxActionPoints() ;
        // With a maximum of 3 points and 1 left, slots 0 to 2 are shown and only slot 0 is made
        // white; the other slots keep the color they already had.
        foreach (Transform child in _actions) {
            child.gameObject.SetActive(index < maxPoints);
            var icon = child.GetChild(0).GetComponent<Image>();
            if (index < actionPoints) icon.color = Color.white;
            ++index;
        }
    }

    public void ShowUnitStats() {
        // Fortifications have no stats window, so for them this does nothing.
        if (_stats.GetUnitType() != UnitStats.Type.FORTIFICATION) {
            Close();
            // The hint closes before the stats window opens.
            Modals.Open(UnitStatsWindow.Create(_stats, null, true));
        }
    }
}

/*
 * Lets one unit grant a passive to its own side. At battle start a single passive built from
 * AddPassive, with this as its source, is added to every valid unit of the owner. At the unit's
 * death, passives with that source are removed from the units that are still valid. Subclasses
 * narrow the set of targets.
 */
using System;
using System.Xml;
using UnityEngine;

// Passives which have effects on other similar units
// Usually in form "all xxx have +x"
public class FriendlyBuffPassive : PassiveAbility {
    private string _addPassive = string.Empty;

    protected override void LoadAttribute(XmlNode node) {
        switch (node.Name) {
            case "AddPassive":
                _addPassive = node.InnerText;
                break;

            default:
                base.LoadAttribute(node);
                break;
        }
    }

    protected virtual bool IsValidTarget(BattleUnitController unit, BattleUnitController target) {
        if (target._stats.GetUnitType() == UnitStats.Type.FORTIFICATION)
            return false;
        if (target.IsDead())
            return false;
        // Fortifications, dead units and ThingType units never receive the buff.
        if (target.HasPassive<ThingType>())
            return false;
        return true;
    }

    public override void OnBattleStart(BattleUnitController unit) {
        base.OnBattleStart(unit);

        // One instance is created, and that same object is added to every target.
        var passive = Create(_addPassive, this);

        foreach (Transform child in unit.GetOwner()._battleUnits) {
            var target = child.gameObject.GetComponent<BattleUnitController>();
            if (IsValidTarget(unit, target)) {
                target.AddPassive(passive);
            }
        }
    }

    public override void OnDeath(BattleUnitController unit) {
        base.OnDeath(unit);

        foreach (Transform child in unit.GetOwner()._battleUnits) {
            var target = child.gameObject.GetComponent<BattleUnitController>();
            if (IsValidTarget(unit, target)) {
                target.RemovePassiveWithSource(this);
            }
        }
    }
}

public class ArcheryClassesPassive : FriendlyBuffPassive {
    protected override bool IsValidTarget(BattleUnitController unit, BattleUnitController target) {
        // The archery buff skips the granting unit and goes only to ranged units.
        return base.IsValidTarget(unit, target) && unit != target 
            && target._stats.GetAttackType() == "ranged";
    }
}

public class SkeletonLordPassive : FriendlyBuffPassive {
    protected override bool IsValidTarget(BattleUnitController unit, BattleUnitController target) {
        // The granting unit itself qualifies if it is a skeleton.
        return base.IsValidTarget(unit, target) && target.HasPassive<SkeletonType>();
    }
}

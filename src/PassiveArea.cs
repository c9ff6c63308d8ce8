/*
 * Three auras that act at each new round from a living unit's hex. AuraPassive scans hexes within
 * Distance, rolls Percentage for each occupant and skips fortifications. It can give passives to
 * enemies or allies, heal allies and deal magic damage to enemies. ElectricAuraPassive uses a
 * fixed radius of 2, touches only enemies and damages only adjacent ones. NecromanticAuraPassive
 * raises the top corpse on each empty adjacent hex for the unit's owner.
 */
using System;
using System.Xml;
using UnityEngine;

// Passives which have area effect
public class AuraPassive : PassiveAbility {
    protected int _healFriendly;
    protected int _damage;
    protected int _percentage = 100;

    protected string _addPassiveEnemy = string.Empty;
    protected string _addPassiveFriendly = string.Empty;
    /// <summary>
    /// Duration given to friendly passives, set only from the duration attribute of
    /// AddPassiveFriendly.
    /// </summary>
    protected int _friendlyPassiveDuration = -1;
    protected int _distance = 1;

    protected override void LoadAttribute(XmlNode node) {
        switch (node.Name) {
            case "Percentage":
                _percentage = XmlHelper.GetInt(node, _percentage);
                break;

            case "AddPassiveEnemy":
                _addPassiveEnemy = node.InnerText;
                break;

            case "AddPassiveFriendly":
                _addPassiveFriendly = node.InnerText;
                _friendlyPassiveDuration = XmlHelper.GetAttrInt(node, "duration", _friendlyPassiveDuration);
                break;


            case "HealFriendly":
                _healFriendly = XmlHelper.GetInt(node, _healFriendly);
                break;

            case "Damage":
                _damage = XmlHelper.GetInt(node, _damage);
                break;

            case "Distance":
                _distance = XmlHelper.GetInt(node, _distance);
                break;

            default:
                base.LoadAttribute(node);
                break;
        }
    }

    public override void OnNewRound(BattleUnitController unit) {
        if (unit.IsDead())
            return;

        // Only effect entries whose first part is "effect" are played on the unit itself.
        foreach (var effect in _effects) {
            if (effect.First == "effect") {
                FX.Effect.Create(unit, effect.Second, effect.First);
            }
        }

        var center = unit.Hex;
        // A unit with no hex or no map affects nothing.
        var map = center ? center.GetMap() : null;
        if (!map)
            return;
        map.ForHexesAround<HexagonController>(center, _distance,
            hex => {
                var occupant = hex.OccupiedBy;
                var target = occupant ? occupant as BattleUnitController : null;
                if (!target || target.IsDead())
                    return false;
                // Range(0, 100) yields 0 to 99, so a Percentage of 100 or more always passes and 0
                // never does.
                if (UnityEngine.Random.Range(0, 100) >= _percentage)
                    return false;
                if (target.GetUnitStats().GetUnitType() == UnitStats.Type.FORTIFICATION)
                    return false;
                // Enemy passives are added with duration -1 and no source.
                if (_addPassiveEnemy != string.Empty && target.GetOwner() != unit.GetOwner()) {
                    AddPassive(target, _addPassiveEnemy, null, -1);
                }
                // Allies on the center hex, which is the unit itself, are skipped for passives,
                // just as healing skips them through the target != unit test.
                if (_addPassiveFriendly != string.Empty && target.GetOwner() == unit.GetOwner() && hex != center) {
                    AddPassive(target, _addPassiveFriendly, null, _friendlyPassiveDuration);
                }
                if (_healFriendly > 0 && target.GetOwner() == unit.GetOwner() && target != unit) {
                    target.Heal(_healFriendly);
                    FX.Effect.Create(target, "heal", "effect");
                }
                if (_damage > 0 && target.GetOwner() != unit.GetOwner()) {
                    // Damage has no attacker and is adjusted by DamageSpellAbility.CalcDamage
                    // against the target's stats.
                    EventController.OnDamage(null, target, 
                        DamageSpellAbility.CalcDamage(_damage, target._stats), 
                        DamageType.Magic);
                }
                return false;
            });
    }
}

public class ElectricAuraPassive : AuraPassive {
    public override void OnNewRound(BattleUnitController unit) {
        if (unit.IsDead())
            return;
        foreach (var effect in _effects) {
            if (effect.First == "effect") {
                FX.Effect.Create(unit, effect.Second, effect.First);
            }
        }

        var center = unit.Hex;
        var map = center ? center.GetMap() : null;
        if (!map)
            return;
        // The radius is fixed at 2 and ignores Distance; allies are filtered out before the roll.
        map.ForHexesAround<HexagonController>(center, 2,
            hex => {
                var occupant = hex.OccupiedBy;
                var target = occupant ? occupant as BattleUnitController : null;
                if (!target || target.IsDead() || target.GetOwner() == unit.GetOwner())
                    return false;
                if (UnityEngine.Random.Range(0, 100) >= _percentage)
                    return false;
                if (target.GetUnitStats().GetUnitType() == UnitStats.Type.FORTIFICATION)
                    return false;
                if (_addPassiveEnemy != string.Empty) {
                    // Here the passive is added directly, without the duration or source that
                    // AuraPassive passes.
                    target.AddPassive(Create(_addPassiveEnemy));
                }
                // Only enemies at fly distance 1 are damaged; those at distance 2 just receive the
                // passive.
                if (MapController.FlyDistance(hex, center) == 1f) {
                    EventController.OnDamage(null, target, 
                        DamageSpellAbility.CalcDamage(_damage, target._stats), 
                        DamageType.Magic);
                }
                return false;
            });
    }
}

public class NecromanticAuraPassive : AuraPassive {
    public override void OnNewRound(BattleUnitController unit) {
        if (unit.IsDead())
            return;
        foreach (var effect in _effects) {
            if (effect.First == "effect") {
                FX.Effect.Create(unit, effect.Second, effect.First);
            }
        }

        var center = unit.Hex;
        var map = center ? center.GetMap() : null;
        if (!map)
            return;
        // Uses the configured Raise Dead spell for both the effect and the raising; the Percentage
        // roll does not apply here.
        var abi = ConfigStatsProvider.GetSpell("Raise Dead") as RaiseDeadAbility;
        var gc = GameController.GetInstance();
        map.ForHexesAround<HexagonController>(center, 1,
            hex => {
                // Only empty hexes that hold a corpse are raised, and each hex is treated as a
                // BattleHexagonController.
                if (hex.OccupiedBy != null)
                    return false;
                var battleHex = (hex as BattleHexagonController);
                if (battleHex.GetTopCorpse() == null)
                    return false;
                // The corpse is raised for the aura owner's side inside the spell effect's
                // callback.
                abi.DoEffect(hex.gameObject, gc._ui, () => {
                    abi.Raise(unit.GetOwner(), hex);
                });
                return false;
            });
    }
}

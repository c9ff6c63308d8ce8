/*
 * Passives that trigger on damage events. OnDamagePassive holds the shared settings and gating:
 * IsSucceeded checks the target type, damage type flags, whether the target is alive, the cooldown
 * and a percentage roll. OnSuccess applies passives, a spell, damage, healing and an effect, then
 * restarts the cooldown. OnHitPassive fires when its holder hits and OnHittedPassive when its
 * holder is hit, with the roles swapped. OnKillPassive fires when its holder's hit leaves a
 * non-fortification target dead.
 */
using System.Xml;
using UnityEngine;

// Passives which perform actions on attack/counterattack
public class OnDamagePassive : DeepCopyPassive {
    /// <summary>
    /// Percentage is rolled against Range(0, 100), so 100 always triggers and 0 never triggers.
    /// </summary>
    protected int _percentage = 100;
    protected int _dealDamage = 0;
    protected int _healSelf = 0;
    protected int _coolDown = 0; // number of turns to wait before next trigger
    protected string _addPassive;
    protected string _addPassiveSelf;
    protected string _castSpell;
    /// <summary>
    /// Bit flags of damage types; 0 accepts every type.
    /// </summary>
    protected int _damageType;
    protected bool _aliveTarget = true; // Targetted enemy should be still alive
    private int _coolDownLeft; // left turns before next trigger action
    protected string _effect = string.Empty;

    /// <summary>
    /// _coolDownLeft is not copied.
    /// </summary>
    public override void Clone(PassiveAbility src) {
        base.Clone(src);
        var passive = src as OnDamagePassive;
        _percentage = passive._percentage;
        _dealDamage = passive._dealDamage;
        _healSelf = passive._healSelf;
        _coolDown = passive._coolDown;
        _addPassive = passive._addPassive;
        _addPassiveSelf = passive._addPassiveSelf;
        _castSpell = passive._castSpell;
        _damageType = passive._damageType;
        _aliveTarget = passive._aliveTarget;
        _effect = passive._effect;
    }

    public override void Refresh() {
        base.Refresh();
        // Restarts the countdown at the full cooldown.
        _coolDownLeft = _coolDown;
    }

    protected override void LoadAttribute(XmlNode node) {
        switch (node.Name) {
            case "Percentage":
                _percentage = XmlHelper.GetInt(node, _percentage);
                break;

            case "DealDamage":
                _dealDamage = XmlHelper.GetInt(node, _dealDamage);
                break;


            case "HealSelf":
                _healSelf = XmlHelper.GetInt(node, _healSelf);
                break;
            
            case "AddPassive":
                _addPassive = node.InnerText;
                break;

            case "AddPassiveSelf":
                _addPassiveSelf = node.InnerText;
                break;

            case "CastSpell":
                _castSpell = node.InnerText;
                break;
            
            case "AliveTarget":
                _aliveTarget = XmlHelper.GetBool(node, false);
                break;
            
            case "DamageType":
                // Each DamageType node sets one more flag, so several damage types can be
                // accepted.
                UnityHelper.SetFlag(ref _damageType, (byte)node.InnerText.ToEnum<DamageType>(true, default(DamageType)));
                break;
            
            case "Effect":
                _effect = node.InnerText;
                break;
            
            case "Cooldown":
                // A value of 0 turns the cooldown off.
                _coolDown = XmlHelper.GetInt(node, 0);
                break;
            
            default:
                base.LoadAttribute(node);
                break;
        }
    }
    
    public override void OnBattleStart(BattleUnitController unit) {
        base.OnBattleStart(unit);
        // Countdown example with Cooldown 2: Refresh sets 2, battle start makes it 1 and the next
        // round makes it 0, so the passive can fire; OnSuccess then sets it back to 2. The value
        // may drop below 0, which still allows firing.
        if (_coolDown > 0)
            _coolDownLeft--;
    }

    public override void OnNewRound(BattleUnitController unit) {
        base.OnNewRound(unit);
        if (_coolDown > 0)
            _coolDownLeft--;
    }

    protected virtual bool IsSucceeded(BattleUnitController target, DamageType damageType) {
        if (target.GetUnitStats().GetUnitType() == UnitStats.Type.FORTIFICATION)
            return false;
        if (_damageType > 0 && !UnityHelper.HasFlag(_damageType, (byte)damageType))
            return false;
        // With AliveTarget true the target must be alive; with false it must be dead.
        if (_aliveTarget == target.IsDead())
            return false;
        if (_coolDown > 0 && _coolDownLeft > 0)
            return false;
        return Random.Range(0, 100) < _percentage;
    }
    
    protected virtual void OnSuccess(BattleUnitController self, BattleUnitController enemy, int damage) {
        // Unset string settings are null and skipped; Effect is tested against the empty string
        // instead.
        if (_addPassive != null) {
            var passive = Create(_addPassive);
            enemy.AddPassive(passive);
        }
        if (_addPassiveSelf != null) {
            var passive = Create(_addPassiveSelf);
            self.AddPassive(passive);
        }
        if (_castSpell != null) {
            var spell = ConfigStatsProvider.GetSpell(_castSpell) as MagicAbility;
            // The spell is cast on the enemy in the name of the holder's owner.
            spell.SetContext(self.GetOwner());
            var gc = GameController.GetInstance();
            spell.DoEffect(enemy.gameObject, gc._ui);
        }
        if (_dealDamage != 0) {
            enemy.Damage(_dealDamage);
        }
        if (_healSelf != 0) {
            self.Heal(_healSelf);
        }
        if (_effect != string.Empty) {
            var effect = FX.Effect.Create(self, _effect, "effect");
            effect.Destroy();
        }
        if (_coolDown > 0) {
            _coolDownLeft = _coolDown;
        }
    }
}

// Passive which works on attack
public class OnHitPassive : OnDamagePassive {
    protected override bool IsSucceeded(BattleUnitController target, DamageType damageType) {
        if (target.GetUnitStats().GetUnitType() == UnitStats.Type.FORTIFICATION)
            return false;
        return base.IsSucceeded(target, damageType);
    }
    
    public override void OnHit(BattleUnitController attacker, BattleUnitController target, int damage, 
                               DamageType damageType) {
        if (IsSucceeded(target, damageType)) {
            OnSuccess(attacker, target, damage);
        }
        
        base.OnHit(attacker, target, damage, damageType);
    }
}

// Passive which works when target attacked or use spell on unit with this passive
public class OnHittedPassive : OnDamagePassive {
    public override void OnHitted(BattleUnitController attacker, BattleUnitController target, int damage, 
                                  DamageType damageType) {
        if (IsSucceeded(target, damageType)) {
            // The holder is the target here, so IsSucceeded checks the holder's own type and
            // state, and OnSuccess treats the attacker as the enemy.
            OnSuccess(target, attacker, damage);
        }

        base.OnHitted(attacker, target, damage, damageType);
    }
}

// Passive which works when attack kills enemy
public class OnKillPassive : OnDamagePassive {
    public override void OnHit(BattleUnitController attacker, BattleUnitController target, int damage, 
                               DamageType damageType) {
        // Bypasses IsSucceeded, so no roll, damage type or cooldown check applies, though
        // OnSuccess still restarts the cooldown.
        if (target.IsDead() && target.GetUnitStats().GetUnitType() != UnitStats.Type.FORTIFICATION) {
            OnSuccess(attacker, target, damage);
        }
        
        base.OnHit(attacker, target, damage, damageType);
    }
}

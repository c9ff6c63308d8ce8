using System;
using System.Xml;
using UnityEngine;

// Basic class for passives which attack bonus based on something
internal class AttackBonusPassive : PassiveAbility {
    public int _attackBonus;
    public float _percentageBonus;

    protected override void LoadAttribute(XmlNode node) {
        switch (node.Name) {
            case "AttackBonus":
                _attackBonus = XmlHelper.GetInt(node, _attackBonus);
                break;

            case "PercentageBonus":
                _percentageBonus = XmlHelper.GetFloat(node, _percentageBonus);
                break;

            default:
                base.LoadAttribute(node);
                break;
        }
    }

    protected virtual bool IsSucceeded(AttackContext ac) {
        return false;
    }

    /// <summary>
    /// Flat bonus plus a percentage of base attack truncated toward zero, for example 2 + 10 * 15%
    /// = 3.
    /// </summary>
    public virtual int CalcBonusAttack(AttackContext ac, int baseAttack) {
        if (IsSucceeded(ac))
            return _attackBonus + (int) (baseAttack * _percentageBonus * 0.01);
        return 0;
    }
}

// Increases attack when attacking (not counter)
internal class Bloodlust : AttackBonusPassive {
    protected override bool IsSucceeded(AttackContext ac) {
        return !ac.isCounter;
    }
}

// Provides additional bonus when attacking faction unit
internal class Slayer : AttackBonusPassive {
    public Faction _enemyFaction;

    protected override void LoadAttribute(XmlNode node) {
        if (node.Name == "EnemyFaction")
            _enemyFaction = new Faction(node.InnerText);
        else
            base.LoadAttribute(node);
    }

    protected override bool IsSucceeded(AttackContext ac) {
        // Compares faction names; with no EnemyFaction node the bonus never applies.
        return _enemyFaction != null && ac.target.UnitFaction == _enemyFaction.GetName();
    }
}

// Adds bonus when attacking walls
internal class WallCrushing : AttackBonusPassive {
    protected override bool IsSucceeded(AttackContext ac) {
        return ac.target.GetUnitType() == UnitStats.Type.FORTIFICATION;
    }
}

// Gets attack bonus when attacking higher level units
// The formula is: (enemy_level - attacking_level) * bonus
internal class Heroism : AttackBonusPassive {
    public override int CalcBonusAttack(AttackContext ac, int baseAttack) {
        // Adds on top of the base result, which is 0 here since IsSucceeded is false, so only the
        // level gap counts: a level 4 target against a level 1 attacker with bonus 2 gives 6.
        int levelBonus = ac.target.Level > ac.attacker.Level 
            ? _attackBonus * (ac.target.Level - ac.attacker.Level) 
            : 0;
        return base.CalcBonusAttack(ac, baseAttack) + levelBonus;
    }
}

// Gets attack bonus when attacking vermin
internal class VerminHunter : AttackBonusPassive {
    public override int CalcBonusAttack(AttackContext ac, int baseAttack) {
        // Only targets of level 1 grant the flat bonus.
        int levelOneBonus = ac.target.Level == 1 ? _attackBonus : 0;
        return base.CalcBonusAttack(ac, baseAttack) + levelOneBonus;
    }
}

// Gets attack boost when life is low
internal class Rage : AttackBonusPassive {
    protected override bool IsSucceeded(AttackContext ac) {
        // Triggers only below half of max lives, so exactly half gives no bonus.
        return ac.attacker.GetLives() < 0.5 * ac.attacker.GetMaxLives();
    }
}

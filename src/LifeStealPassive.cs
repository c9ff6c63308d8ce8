/*
 * Heals the attacker by a percentage of each hit's damage, rounded up.
 */
using System.Xml;
using UnityEngine;

public class LifeStealPassive : PassiveAbility {
    public int _percentage = 0;

    protected override void LoadAttribute(XmlNode node) {
        switch (node.Name) {
            case "Percentage":
                _percentage = XmlHelper.GetInt(node, _percentage);
                break;
            default:
                base.LoadAttribute(node);
                break;
        }
    }

    public override void OnHit(BattleUnitController attacker, BattleUnitController target, int damage, DamageType damageType) {
        if (damage < 1 || _percentage < 1)
            return;
        // The product is an integer before the float division: 7 damage at 20 percent gives
        // 140/100 = 1.4, which rounds up to 2.
        var healing = Mathf.CeilToInt(damage*_percentage/100.0f);
        if (healing < 1)
            healing = 1;
        attacker.Heal(healing);
        base.OnHit(attacker, target, damage, damageType);
    }
}

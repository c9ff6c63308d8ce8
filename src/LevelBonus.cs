/*
 * Bundles the passives and the optional extra ability a hero gains at one level, loaded from a
 * "levelUp" node; it is its own passive source and is hidden in the GUI.
 */
using System.Xml;
using UnityEngine;

public class LevelBonus : MultiPassiveAbility, IPassiveSource {
    
    public UnitAbility newAbility;
    
    public override PassiveAbility.Priority GetPriority() {
        return PassiveAbility.Priority.Base;
    }

    public override bool VisibleInGui() {
        return false;
    }

    protected override void LoadAttribute(XmlNode node)
    {
        switch (node.Name) {
            case "ability":
                newAbility = AttackAbility.Create(node.InnerText) as UnitAbility;
                break;

            default:
                base.LoadAttribute(node);
                break;
        }
    }
    
    public static LevelBonus Create(XmlNode node) {
        var passive = new LevelBonus();
        passive._source = passive;
        passive.Load(node);
        var level = XmlHelper.GetAttrInt(node, "level", 0);
        // Set after Load, so it replaces any loaded name; level 3 gives "LevelBonus3".
        passive._name = "LevelBonus" + level;
        return passive;
    }
}

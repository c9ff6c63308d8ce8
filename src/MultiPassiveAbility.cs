/*
 * Passive ability that bundles other passives: each "passive" child node in its XML creates one
 * through Create with this object passed along, and GetPassives exposes them as a read-only list.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class MultiPassiveAbility : PassiveAbility
{
    private List<PassiveAbility> _passives = new List<PassiveAbility>();

    public MultiPassiveAbility()
    {
    }

    public ReadOnlyCollection<PassiveAbility> GetPassives()
    {
        return _passives.AsReadOnly();
    }

    protected override void LoadAttribute(System.Xml.XmlNode node)
    {
        switch (node.Name)
        {
            case "passive":
                _passives.Add(Create(node.InnerText, this));
                break;
            default:
                base.LoadAttribute(node);
                break;
        }
    }
}

/*
 * Unit stats for fortifications: built like any UnitStats, they report the FORTIFICATION type, and
 * Clone copies through the protected constructor so clones stay fortifications.
 */
using UnityEngine;
using System.Xml;


public class FortificationStats : UnitStats
{
    protected FortificationStats()
    {
    }

    protected FortificationStats(FortificationStats stats): base(stats)
    {

    }

    public FortificationStats(Faction faction, XmlNode node)
    : base(faction, node)
    {
    }

    public override UnitStats Clone()
    {
        return new FortificationStats(this);
    }

    public override Type GetUnitType()
    {
        return Type.FORTIFICATION;
    }
}

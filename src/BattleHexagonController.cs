using System.Collections.Generic;

/// <summary>
/// A hex of the battle map: its height lengthens ranged attacks, and the dead stay on it as
/// corpses, the last one on top.
/// </summary>
public class BattleHexagonController : HexagonController
{
    private List<BattleUnitController> _corpses = new List<BattleUnitController>();

    /// <summary>
    /// The altitude level of the hex and what stands on it; a tower gives 3, above 2 is high ground.
    /// </summary>
    public int GetRangeBonus()
    {
        return GetAltitudeLevel();
    }

    /// <summary>
    /// Flyers and units that pass walls cross the fortification built on the hex, but cannot end
    /// on it (CanEndOn asks without a unit).
    /// </summary>
    public override bool IsBlocked(GameObjectController unit = null)
    {
        BattleUnitController battleUnit = unit as BattleUnitController;
        if (BasedBy != null && battleUnit && battleUnit.HasPassWallOrFlying())
            return false;
        return base.IsBlocked(unit);
    }

    // Battle hexes keep the world map's environment pieces too.
    protected override string GetBaseFolder()
    {
        return "worldMap";
    }

    public void AddCorpse(BattleUnitController unit)
    {
        _corpses.Add(unit);
    }

    /// <summary>
    /// Units raised or destroyed since they died are no corpses any more.
    /// </summary>
    public BattleUnitController GetTopCorpse()
    {
        _corpses.RemoveAll(unit => !unit || !unit.IsDead());
        return _corpses.Count > 0 ? _corpses[_corpses.Count - 1] : null;
    }
}

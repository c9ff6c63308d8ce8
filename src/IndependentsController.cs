using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

//----------------------------------------------------------------
// IndependentsController
//----------------------------------------------------------------
public class IndependentsController : PlayerController
{
    private class TargetWithPath
    {   
        public TargetController target;
        public Path path;
        public int turns;

        public TargetWithPath() {
            target = null;
            path = null;
        }

        public TargetWithPath(TargetController target, Path path, int turns) {
            this.target = target;
            this.path = path;
            this.turns = turns;
        }
        
        /// <summary>
        /// Fewer turns always wins. With equal turns, the score is health difference plus twice the
        /// path difference, and lower is better. For example, 5 fewer lives but a path 3 steps
        /// longer gives -5 + 6 = 1, so the other target wins.
        /// </summary>
        public bool IsBetter(TargetWithPath other) {
            if (other.turns == turns)
            {
                int healthDiff = target.GetLives() - other.target.GetLives();
                int pathDiff = path._path.Count - other.path._path.Count;
                return healthDiff + 2 * pathDiff < 0;
            }
            else
            {
                return turns < other.turns;
            }
        }
    }

    private float _turnStartTime;

    //----------------------------------------------------------------
    // Awake
    //
    protected virtual void Awake()
    {
        _colorIndex = -1;

        if(_flagTexture == null)
            CreateFlagTexture();
    }

    //----------------------------------------------------------------
    // IsInsideCastle
    //
    // Description: Returns true if the target is close to the player
    //     starting castle.
    // 
    bool IsInsideCastle(GameUIController ui, TargetController unit)
    {   
        // The castle is a fixed hex, and a target counts as inside when its fly distance from that
        // hex is at most 8.
        var startCastle = ui._playground.GetHex(7,19);        
        return (startCastle != null && MapController.FlyDistance(startCastle, unit.Hex) <= 8.0f);
    }    

    //----------------------------------------------------------------
    // FindPath
    //
    // Description: Returns a path to the target given required path
    //     type. 
    //
    Path FindPath(GameUIController ui, TargetController tgt, BattleUnitController unit, Path.PathType type)
    {
        Path path = ui._playground.FindPath(unit, tgt.GetField(), type);

        // Seek path to the proxies too
        var proxies = tgt.GetProxies();
        if (proxies != null)
        {
            foreach (var prx in proxies)
            {
                Path prxPath = ui._playground.FindPath(unit, prx.GetField(), type);
                // A target can also be reached through its proxy fields, and the shortest path
                // found to any of them is used.
                if (prxPath != null && (path == null || prxPath.GetLength() < path.GetLength()))
                {
                    path = prxPath;
                }
            }
        }

        return path;
    }

    //----------------------------------------------------------------
    // FindTargetPath
    //
    // Description: Returns a TargetWithPath structure for the given
    //     target. In case the target is not accessible it returns null.
    // 
    TargetWithPath FindTargetPath(GameUIController ui, TargetController tgt, BattleUnitController unit, AttackAbility attack, bool defendingCastle)
    {
        // Target is missing or has been killed in the past
        if(tgt == null || tgt.IsDead())
            return null;

        // Requried path type to find
        Path.PathType type = attack.IsInRange(unit, tgt) ? Path.PathType.RANGED : Path.PathType.MOVE; 

        // Filter away units outside of castle if defending
        if (defendingCastle && type != Path.PathType.RANGED && !IsInsideCastle(ui, tgt))
            return null;

        // Path was not found
        Path path = FindPath(ui, tgt, unit, type);
        if(path == null)
            return null;

        // Don't attack if we are far away and we can't reach the target this turn
        if (!unit.CanMove() && type != Path.PathType.RANGED && path._path.Count > 2)
        {
            return null;
        }

        return new TargetWithPath(tgt, path, path.CalcNumTurns(unit));
    }

    //----------------------------------------------------------------
    // FindBestTarget
    //
    // Description: Iterate over all targets and find best one 
    // 
    TargetWithPath FindBestTarget(GameUIController ui, GameObject parentNode, BattleUnitController unit, AttackAbility attack, bool defendingCastle)
    {   
        if (unit == null || parentNode == null || unit.GetField() == null)
            return null;
        
        TargetWithPath targetWithPathBest = null;

        // Seek for target to attack
        foreach (Transform child in parentNode.transform)
        {
            TargetController tgt     = child.gameObject.GetComponent<TargetController>();
            TargetWithPath tgtWithPath = FindTargetPath(ui, tgt, unit, attack, defendingCastle);

            if (tgtWithPath == null)
                continue;

            // Decide whether the current target is better then the previous one. In case
            // of the same health, select a closer target, otherwise select one with lower health.
            if (targetWithPathBest == null || tgtWithPath.IsBetter(targetWithPathBest))
            {
                targetWithPathBest = tgtWithPath;
            }
        }

        return targetWithPathBest;
    }

    //----------------------------------------------------------------
    // AttackEnemy
    //
    bool AttackEnemy(GameUIController ui, BattleUnitController unit, TargetWithPath tgtPath)
    {
        // Setup a path to the target
        ui.SelectUnit(unit.gameObject);
        unit.SelectedPath = tgtPath.path;

        return unit.MainAttackAbility.DoAction(tgtPath.path.Last(), ui) != AbilityReturn.Failed;
    }

    //----------------------------------------------------------------
    // FindAndAttackEnemy
    //
    bool FindAndAttackEnemy(GameUIController ui, BattleUnitController unit, PlayerController enemy, bool defendingCastle)
    {
        AttackAbility attack = unit.MainAttackAbility as AttackAbility;
        if (attack == null)
            return false;

        // Look for best target
        int range = attack.GetRange(unit);

        TargetWithPath tgtPath = FindBestTarget(ui, enemy._battleUnits.gameObject, unit, attack, defendingCastle);

        // Target not found - next unit!
        if (tgtPath == null)
            return false;

        // Shorten the movement to be in attack distance only
        bool willMove = ( tgtPath.path.GetLength() > (range + 1) );

        if(willMove && !unit.CanMove()) return false;

        // A ranged unit stops as far back as it can: first it drops the target cell, then up to
        // range-1 more cells while the cell before the end is one it can end on.
        if (attack.IsRanged() && willMove)
        {
            tgtPath.path.RemoveLast();
            for (int i = 1; i < range; i++)
            {
                HexagonController prev = tgtPath.path.Get(tgtPath.path.GetLength() - 2);
                if (prev == null || !prev.CanEndOn(unit)) break;
                tgtPath.path.RemoveLast();
            }
        }

        // Attack! Ba-bang!
        return AttackEnemy(ui, unit, tgtPath);
    }

    //----------------------------------------------------------------
    // IsInTower
    //
    // Description: Returns true if the unit is in a tower
    // 
    bool IsInTower(BattleUnitController unit)
    {
        return ( unit.Hex.BasedBy != null &&
                 unit.Hex.BasedBy.GetComponent<TowerController>() != null );
    }

    //----------------------------------------------------------------
    // GetPathToTurret
    //
    // Description: Returns path to the turret
    // 
    Path GetPathToTurret(GameUIController ui, BattleUnitController unit)
    {
        Path targetPath = null;

        foreach (Transform child in _fortification)
        {
            var fort = child.gameObject.GetComponent<TowerController>();

            if (fort == null || fort.Hex == null || fort.Hex.OccupiedBy != null|| !fort.IsAccessible())
                continue;

            Path path = ui._playground.FindPath(unit, fort.Hex.gameObject, Path.PathType.MOVE);

            // Turret not found
            if (path == null)
                continue;

            // The shortest path to any free, accessible tower belonging to this player is chosen.
            if(targetPath == null || targetPath.GetLength() > path.GetLength())
            {
                targetPath = path;
            }
        }

        return targetPath;
    }


    //----------------------------------------------------------------
    // UnitBattleThink
    //
    // Description: Think about application one unit
    //
    bool UnitBattleThink(GameUIController ui, BattleUnitController unit, PlayerController enemy, bool defendingCastle)
    {   
        // Find for melee attack first as it is high priority for attacker
        if (FindAndAttackEnemy(ui, unit, enemy, defendingCastle))
            return true;

        var attack = unit.MainAttackAbility as AttackAbility;

        // Try to find a tower and stay there
        if(attack != null && attack.IsRanged() && !IsInTower(unit) && unit.CanMove()) 
        {                
            Path path = GetPathToTurret(ui, unit);
            if (path != null)
            {
                ui.SetAction(new MoveAction(unit, path, string.Empty));

                return true;
            }
        }

        return false;
    }

    //----------------------------------------------------------------
    // AreWallsIntact
    //
    bool AreWallsIntact()
    {
        // The walls count as intact while any gate in this army is still alive.
        foreach (Transform child in _battleUnits)
        {
            var gate = child.gameObject.GetComponent<GateController>();
            if (gate != null && !gate.IsDead())
                return true;            
        }

        return false;
    }

    //----------------------------------------------------------------
    // HaveRangedUnits
    //
    bool HaveRangedUnits()
    {
        foreach (Transform child in _battleUnits)
        {
            var unit = child.gameObject.GetComponent<BattleUnitController>();
            var attack = unit != null ? unit.MainAttackAbility as RangedAttackAbility : null;

            if (attack != null && !unit.IsDead())           
                return true;            
        }

        return false;
    }

    //----------------------------------------------------------------
    // BattleCastSpells
    //
    // Description: Decide which spell will be casted
    //
    public bool BattleCastSpells(BattleUIController ui, Transform enemyUnits)
    {
        DamageSpellAbility spell = null;
        // The last affordable damage spell in the list is the one that gets cast.
        foreach (MagicAbility item in GetSpells())
        {
            DamageSpellAbility damageSpell = item as DamageSpellAbility;
            if (damageSpell != null && CanCastSpell(damageSpell.ManaCost))
            {
                spell = damageSpell;
            }
        }

        // Select the weakest unit
        TargetController tgt = null;

        foreach (Transform child in enemyUnits)
        {
            TargetController unit = child.gameObject.GetComponent<TargetController>();
            if (unit == null || unit.IsDead()) continue;

            // The target is the living enemy with the fewest lives.
            if (tgt == null || tgt.GetLives() > unit.GetLives())
            {
                tgt = unit;
            }
        }

        if (spell != null && tgt != null)
        {
            ui.SelectUnit(null);
            spell.DoAction(tgt.gameObject, ui);
            return true;
        }

        return false;
    }

    //----------------------------------------------------------------
    // NewBattleTurn
    // 
    public override void NewBattleTurn(PlayerController player)
    {
        base.NewBattleTurn(player);

        if (player == this)
            _turnStartTime = Time.time;
    }

    //----------------------------------------------------------------
    // BattleThink
    //
    // Description: Think about the battle :-) For each war unit 
    //     in queue think what to do in this turn (attack, move, 
    //     use range attack, reload...).
    // 
    public override bool BattleThink(BattleUIController ui, List<PlayerController> combatants)
    {
        // Do not execute actions until all combatants finish animations
        if(_turnStartTime + 1.0f > Time.time)
            return false;

        // Give up the turn after a minute
        if(_turnStartTime + 60.0f < Time.time)
            return true;

        if(!base.BattleThink(ui, combatants))
            return false;

        // This assumes exactly two combatants.
        PlayerController enemy = this == combatants[0] ? combatants[1] : combatants[0];

        // Cast a spell first if possible
        if (Type() != PlayerType.Independents && !CastedThisTurn() && ui.CanCast(this) && BattleCastSpells(ui, enemy._battleUnits))
                return false;

        // Defending holds units inside the castle and only makes sense while a gate stands and
        // there are archers to use it.
        bool defendingCastle = AreWallsIntact() && HaveRangedUnits();

        // Do actions for all units
        foreach (Transform child in _battleUnits)
        {
            BattleUnitController unit = child.gameObject.GetComponent<BattleUnitController>();
            if(!unit.CanAttack() || unit.IsDead()) continue;

            // One unit acts per call. False keeps the turn until no unit has anything left to do.
            if( UnitBattleThink(ui, unit, enemy, defendingCastle) ){
                return false;
            }
        }

        return _turnStartTime + 1.0f < Time.time;
    }

    //----------------------------------------------------------------
    // WorldThink
    //
    public override bool WorldThink(WorldUIController ui, WorldMapController map)
    {
        return true;
    }

}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//----------------------------------------------------------------
// ComputerPlayer
//
// Description: Computer opponent. Battles use the IndependentsController
//     logic, on the world map it moves its armies one by one towards
//     the nearest towns, mines, places, resources and weaker armies,
//     then recruits and upgrades in its towns.
//
public class ComputerPlayer : IndependentsController
{
    // Time spent thinking this turn; battles and windows stop this clock
    private float _worldTurnTime;
    private List<ArmyController> _doneArmies = new List<ArmyController>();

    public override void NewWorldTurn()
    {
        base.NewWorldTurn();
        _worldTurnTime = 0;
        _doneArmies.Clear();
    }

    //----------------------------------------------------------------
    // FindTarget
    //
    // Description: Fewer turns always wins, then the shorter path.
    //     Armies (town garrisons too) count only if the victory chance
    //     reaches the difficulty threshold.
    //
    Path FindTarget(ArmyController army, WorldMapController map)
    {
        float minChance = 0.75f - 0.05f * (int)GameConfiguration._difficulty;
        List<OwnedObjectController> targets = new List<OwnedObjectController>();
        foreach (PlayerController player in GameController.GetInstance()._players)
        {
            if (player == this)
                continue;
            foreach (Transform parent in new Transform[] { player._armies, player._towns, player._mines, player._places })
                foreach (Transform t in parent)
                    targets.Add(t.GetComponent<OwnedObjectController>());
        }
        foreach (Transform t in map.GetResources())
            targets.Add(t.GetComponent<ResourceController>());

        Path best = null;
        int bestTurns = 0;
        foreach (OwnedObjectController tgt in targets)
        {
            if (tgt == null || tgt.Hex == null || tgt.Hex == army.Hex)
                continue;
            TownController town = tgt.GetComponent<TownController>();
            ArmyController enemy = town ? town.GetArmy() : tgt.GetComponent<ArmyController>();
            if (enemy && enemy.GetOwner() != this && ArmyController.VictoryChance(army, enemy) < minChance)
                continue;
            Path path = map.FindPath(army, tgt.gameObject, Path.PathType.MOVE, true);
            if (path == null || path.GetLength() < 2)
                continue;
            int turns = path.CalcNumTurns(army);
            if (best == null || turns < bestTurns || (turns == bestTurns && path.GetLength() < best.GetLength()))
            {
                best = path;
                bestTurns = turns;
            }
        }
        return best;
    }

    //----------------------------------------------------------------
    // Recruit
    //
    // Description: Buy the best units first, then grow the towns
    //     with the gold left (production is limited, so gold piles up).
    //
    bool Recruit()
    {
        foreach (Transform t in _towns)
        {
            TownController town = t.GetComponent<TownController>();
            foreach (Town.Unit unit in town.GetProducedUnits().OrderByDescending(u => u._level))
                while (town.BuyUnit(unit)) { }
            if (!town.BuyUpgrade())
                town.BuyMigrate();
        }
        return true;
    }

    //----------------------------------------------------------------
    // WorldThink
    //
    // Description: One army acts per call. True ends the turn.
    //
    public override bool WorldThink(WorldUIController ui, WorldMapController map)
    {
        // Let the turn change be seen first and give up moving after a minute
        _worldTurnTime += Time.deltaTime;
        if (_worldTurnTime < 1.0f)
            return false;
        if (_worldTurnTime > 60.0f)
            return Recruit();
        if (ui.IsActionInProgress())
            return false;

        foreach (Transform child in _armies)
        {
            ArmyController army = child.GetComponent<ArmyController>();
            if (army.Moves <= 0 || _doneArmies.Contains(army))
                continue;
            Path path = FindTarget(army, map);
            if (path == null)
            {
                _doneArmies.Add(army);
                continue;
            }
            ui.SelectUnit(army.gameObject, false);
            army.SelectedPath = path;
            // Only an army with moves left after reaching its target looks for another one
            if (army.MainAttackAbility.DoAction(path.Last(), ui) != AbilityReturn.CanSelectAndFollow)
                _doneArmies.Add(army);
            return false;
        }

        // New units stay at home as garrisons until the next turn
        return Recruit();
    }
}

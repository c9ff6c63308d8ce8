/*
 * Makes a unit flee. When it thinks in battle and is not Fearless, and can still attack or move,
 * it looks for a passable hex within its move range straight away from the mean hex of the next
 * player's units. If it finds one and a path to it, it queues a move there and exhausts itself
 * when that move finishes; otherwise it exhausts itself at once.
 */
using System;
using UnityEngine;

// Passive for cowardly units so they always run from battle when they can.
internal class FrightenedPassive : BuffPassive {
    /// <summary>
    /// Averages the hex coordinates of the units with a hex, with integer division; with none it
    /// gives (0, 0).
    /// </summary>
    private int2 FindEnemyCenter(PlayerController enemy) {
        var center = new int2(0,0);
        var count = 0;
        foreach (Transform child in enemy._battleUnits.transform) {
            var unit = child.GetComponent<BattleUnitController>();
            if (unit != null && unit.Hex != null) {
                center += unit.Hex.GetCoords();
                count++;
            }
        }
        return count > 0 ? new int2(center.x/count, center.y/count) : center;
    }

    /// <summary>
    /// Steps back from the full move range toward 1 along the unit's normalized direction away from
    /// the center, and returns the first passable hex. For example, a unit at (5,3) with the center
    /// at (2,3) and 3 moves tries (8,3), then (7,3), then (6,3); offsets are truncated toward zero.
    /// </summary>
    private HexagonController FindDesiredHex(BattleUIController ui, BattleUnitController unit, int2 enemyCenter, int moves) {
        var hex = unit.Hex;
        if (!hex)
            return null;
        var start = new Vector2(hex.GetX() - enemyCenter.x, hex.GetY() - enemyCenter.y);
        start.Normalize();
        for (int dist = moves; dist > 0; dist--) {
            var coords = hex.GetCoords() + new int2((int) (dist*start.x), (int) (dist*start.y));
            var target = ui._playground.GetHex(coords);
            if (target != null && target.CanPassThrough(unit, false))
                return target;
        }
        return null;
    }

    public override bool OnBattleThink(BattleUIController ui, BattleUnitController unit) {
        if (unit.HasPassive<Fearless>())
            return true;
        if (!unit.CanAttack() && !unit.CanMove())
            return true;
        if (!base.OnBattleThink(ui, unit))
            return false;

        var enemy = ui.NextPlayer();
        var enemyCenter = FindEnemyCenter(enemy);
        var target = FindDesiredHex(ui, unit, enemyCenter, unit.Moves);
        if (target != null) {
            var path = ui._playground.FindPath(unit, target.gameObject, Path.PathType.MOVE, false);
            if (path != null) {
                ui.SetAction(new MoveAction(unit, path, string.Empty), (state) => {
                    unit.ExhaustByAttack();
                });
                return false;
            }
        }
        unit.ExhaustByAttack();
        return true;
    }
}

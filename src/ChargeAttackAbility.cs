/*
 * A melee attack that charges when its path ends on another unit after covering at least one
 * action point's worth of moves. A charge adds 3 to base damage, prevents counterattacks, and is
 * the only case that keeps the movement effect.
 */
using UnityEngine;
using PostFX;

class ChargeAttackAbility : MeeleAttackAbility
{
    private bool ChargeActive(UnitStats attacker, Path path)
    {
        int pathLength = path != null ? path._path.Count : 0;
        // Moves per action point, with integer division. For example, 6 max moves and 2 action
        // points need a path count of at least 3, and that count includes the start hex.
        int speed = attacker.GetMaxMoves() / attacker.GetMaxActionPoints();
        BattleUnitController target = Ability.GetOccupyingObject<BattleUnitController>(path != null ? path.Last() : null);
        return target != null && target._stats != attacker && pathLength >= speed;
    }

    override protected int CalcBaseDamage(AttackContext ac)
    {
        int damage = base.CalcBaseDamage(ac);
        return damage + (this.ChargeActive(ac.attacker, ac.path) ? 3 : 0);
    }

    override protected bool CanBeCountered(UnitStats attacker, UnitStats target, Path path)
    {
        return base.CanBeCountered(attacker, target, path) &&
               this.ChargeActive(attacker, path) == false;
    }

    override protected string MovementEffect(BattleUnitController unit, Path path)
    {
        bool canMove = path.GetMoveCost() <= unit.Moves;
        return canMove == true && this.ChargeActive(unit._stats, path) ? base.MovementEffect(unit, path) : string.Empty;
    }
}

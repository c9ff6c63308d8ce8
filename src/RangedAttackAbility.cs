/*
 * Ranged attack ability. Its range defaults to 5 and its damage type to Ranged; XML can change the
 * range and supply projectile settings. SelectTarget chooses a ranged path to a target in range, a
 * melee path when the range is 1, or a move path to an empty hex. Depending on that path's type,
 * DoAction shoots, walks and then shoots, or just walks. Attack fires the shots one after another
 * through UI actions, with no counterattack.
 */
using UnityEngine;

public class RangedAttackAbility : AttackAbility
{
    private ProjectileProps _projectileProps;

    public RangedAttackAbility()
    {
        _range = 5;
        _damageType = DamageType.Ranged;
    }

    protected override void LoadAttribute(System.Xml.XmlNode node)
    {
        switch (node.Name)
        {
            case "range":
                _range = XmlHelper.GetInt(node, _range);
                break;
            case "projectile":
                _projectileProps = ProjectileProps.Create(node);
                break;
            default:
                base.LoadAttribute(node);
                break;
        }
    }

    #region Attack
    public override AbilityReturn SelectTarget(GameObject selectedField, GameUIController ui)
    {
		var target = Ability.GetOccupyingObject<TargetController>(selectedField);
		var hex = Ability.GetHex(selectedField);

        if (target && target.GetOwner() == ui.SelectedUnit().GetOwner())
        {
            return AbilityReturn.CanDeselect;
        }

		if (!IsActionValid (ui)) {
			return AbilityReturn.Failed;
		}

        // Can't select blocked field
		if (hex && !hex.CanPassThrough(ui.SelectedUnit(), true)) {
			return AbilityReturn.Failed;
		}

        if (target)
        {
            // Targets within range are shot from where the unit stands.
            if (IsInRange(ui.SelectedUnit(), target))
            {
                ui.SelectedUnit().SelectedPath = ui._playground.FindPath(ui.SelectedUnit(), selectedField, Path.PathType.RANGED);
            }
            else if (GetRange(ui.SelectedUnit()) == 1)
            {
                // With a range of 1, an out-of-range target is reached by walking next to it.
                ui.SelectedUnit().SelectedPath = ui._playground.FindPath(ui.SelectedUnit(), selectedField, Path.PathType.MEELE);
            }
            else
            {
                return AbilityReturn.Failed;
            }

        }
        else
        {
            ui.SelectedUnit().SelectedPath = ui._playground.FindPath(ui.SelectedUnit(), selectedField, Path.PathType.MOVE);
        }

        // A missing path fails outright, whereas the melee ability would stay active.
        return ui.SelectedUnit().SelectedPath != null ? AbilityReturn.IsCompleted : AbilityReturn.Failed;
    }


    public override int GetAttack(AttackContext ac)
    {
        // Damage uses the attacker's RangedAttack value.
        return ac.attacker.RangedAttack();
    }

    public override IAction CreateAttackAction(BattleUnitController attacker, BattleUnitController target, int damage)
    {
        return new RangedAttackAction(attacker, target, damage, _damageType, _projectileProps);
    }

    protected virtual void Attack(GameUIController ui, BattleUnitController attacker, BattleUnitController tg, Path path, int numTimes)
    {
        // Stops when the shots run out or the target has no lives left. No exhaustion happens on
        // this exit.
        if (tg == null || numTimes == 0 || tg.GetLives() <= 0)
        {
            return;
        }

        // The first shot already zeroes the attacker's action and movement points. Later shots in
        // the chain do not check CanAttack again.
        attacker.ExhaustByAttack();

        int damage = GetAttackDamage(
            new AttackContext(attacker._stats, tg._stats, path)
            );
        var action = CreateAttackAction(attacker, tg, damage);
        ui.SetAction(action, (state) =>
        {
            Attack(ui, attacker, tg, path, numTimes - 1);
        });
    }

    public override AbilityReturn DoAction(GameObject selection, GameUIController ui)
    {
        var unit = ui.SelectedUnit() != null ? ui.SelectedUnit().GetComponent<BattleUnitController>() : null;

        if (unit == null || unit.SelectedPath == null)
        {
            return AbilityReturn.Failed;
        }

        var target = Ability.GetOccupyingObject<BattleUnitController>(selection);
        Path path = unit.SelectedPath;

        // Ranged attack
        if (target && path._type == Path.PathType.RANGED)
        {
            if (unit.CanAttack())
            {
                // A unit with no action points does nothing here, yet IsActive is still returned
                // below.
                Attack(ui, unit, target, path, CalcNumAttacks(unit));
            }
        }
        // Move and attack
        else if (target && path._type == Path.PathType.MEELE)
        {
            if (!unit.CanMove())
            {
                return AbilityReturn.Failed;
            }
            var move = new MoveAction(unit, path, string.Empty);
            if (!move.CanMove())
            {
                return AbilityReturn.Failed;
            }

            GameUIController.ActionHandler hnd = (state) =>
            {
                // CanAttack is checked only once the move has finished.
                if (unit.CanAttack())
                {
                    Attack(ui, unit, target, path, CalcNumAttacks(unit));
                }
            };
            ui.SetAction(move, hnd);
        }
        // Just move
        else
        {
            if (!unit.CanMove())
            {
                return AbilityReturn.Failed;
            }

            var move = new MoveAction(unit, path, string.Empty);
            if (!move.CanMove())
            {
                return AbilityReturn.Failed;
            }

            ui.SetAction(move, null);
        }

        // With a target the ability stays active, and a plain move completes it.
        return target != null ? AbilityReturn.IsActive : AbilityReturn.IsCompleted;
    }
    #endregion
}

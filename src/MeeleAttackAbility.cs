/*
 * Melee attack ability. SelectTarget finds a melee or move path to the clicked hex. DoAction first
 * tries to strike from where the unit stands; otherwise it moves along that path and attacks when
 * the move ends beside the target. A strike sequence runs as a chain of UI actions: StartAttack
 * picks who hits first, Attack performs one strike and its exhaustion, and AfterAttack lets the
 * defender counter before handing back to Attack with one strike fewer. The chain ends when Attack
 * is reached with no strikes left or a side dead, and that last call fully exhausts the attacker.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// Standard meele attack
/// </summary>
public class MeeleAttackAbility : AttackAbility
{
    /// <summary>
    /// Loaded from XML: the movement effect name, the strike effect, and whether this attack allows
    /// counters (true unless the XML says otherwise).
    /// </summary>
    private string _movementEffectName = string.Empty;
    private MeeleAttackEffect _effect;
    private bool _canBeCountered = true;

    public MeeleAttackAbility()
    {
    }

    #region Accessors
    private MeeleAttackEffect LoadAttackEffect(XmlNode node)
    {
        // Takes the effect name from the node text and the optional bodyPart attribute, which is
        // empty when absent.
        return new MeeleAttackEffect()
        {
            _name = node.InnerText,
            _bodyPart = XmlHelper.GetAttr(node, "bodyPart", string.Empty)
        };
    }
    #endregion

    protected override void LoadAttribute(XmlNode node)
    {
        switch (node.Name) {
        case "effect":
            _effect = LoadAttackEffect(node);
            break;
        case "movementEffect":
            _movementEffectName = node.InnerText;
            break;
        case "canBeCountered":
            _canBeCountered = XmlHelper.GetBool(node, _canBeCountered);
            break;
        default:
            base.LoadAttribute(node);
            break;
        }
    }

    public override AbilityReturn SelectTarget(GameObject selection, GameUIController ui)
    {
        var target = Ability.GetOccupyingObject<TargetController>(selection);
		var hex = Ability.GetHex (selection);
        var unit = ui.SelectedUnit();

        // Can't attack our own unit
        if (target && target.GetOwner() == unit.GetOwner())
        {
            // Clicking an own unit lets the UI deselect instead of failing.
            return AbilityReturn.CanDeselect;
        }

        // Can't attack yourself
		if (!IsActionValid(ui)) {
			return AbilityReturn.Failed;
		}

        // Can't select blocked field
		if (hex && !hex.CanPassThrough(null, true)) {
			return AbilityReturn.Failed;
		}

        // Find path
        if (target != null)
        {
            // A hex holding a target needs a MEELE path, while an empty hex needs only a MOVE
            // path.
            unit.SelectedPath = ui._playground.FindPath(unit, selection, Path.PathType.MEELE);
        }
        else
        {
            unit.SelectedPath = ui._playground.FindPath(unit, selection, Path.PathType.MOVE);
        }

        // Without a path the ability stays active, so another hex can be picked.
        return unit.SelectedPath != null ? AbilityReturn.IsCompleted : AbilityReturn.IsActive;
    }

    #region Attack
    public override IAction CreateAttackAction(BattleUnitController attacker, BattleUnitController target, int damage)
    {
        return new MeeleAttackAction(attacker, target, damage, _damageType, _animationName, _effect);
    }

    private void AfterAttack(GameUIController ui, BattleUnitController attacker, BattleUnitController target, int numTimes)
    {
        // The defender counters with its melee ability, or with its main attack when it has none.
        AttackAbility targetAbility = target._stats.GetMeeleAttackAbility();
        if (targetAbility == null)
            targetAbility = target._stats.MainAttackAbility;
        bool canBeCountered = !target.IsDead()
                              && targetAbility != null && target.CanAttack()
                              && CanBeCountered(attacker._stats, target._stats, null);

        // Target units with First strike attack first
        bool targetHasFirstStrike = target.GetUnitStats().HasPassive<FirstStrike>() && !attacker.GetUnitStats().HasPassive<FirstStrike>();

        // Against a first-striker the counter comes before the first blow, so no counter follows
        // the last blow (numTimes 0). Trace for one strike: StartAttack -> AfterAttack(1) counters
        // -> Attack(1) strikes -> AfterAttack(0) skips -> Attack(0) ends.
        if (canBeCountered && (!targetHasFirstStrike || numTimes > 0))
        {
            // Each counter costs the defender an action point through ExhaustByDefense, so a
            // defender with 2 points can answer at most two strikes. Tireless skips this cost.
            if (!target.HasPassive<Tireless>())
                target.ExhaustByDefense();
			
			// The context swaps roles so the defender acts as attacker. Its last flag is true
			// here, while Attack passes false for ordinary strikes.
			int counterDamage = targetAbility.GetAttackDamage (
                new AttackContext(target._stats, attacker._stats, null, true)
            );
            var action = targetAbility.CreateAttackAction(target, attacker, counterDamage);

            // Once the counter has played, the chain returns to Attack with the same remaining
            // count.
            ui.SetAction(action, (state) => Attack(ui, attacker, target, numTimes));

        }
        else
        {
            Attack(ui, attacker, target, numTimes);
        }
    }

    protected virtual bool CanBeCountered(UnitStats attacker, UnitStats target, Path path)
    {
        return _canBeCountered;
    }

    protected virtual void Attack(GameUIController ui, BattleUnitController attacker, BattleUnitController target, int numTimes, Path origPath=null)
    {
        // Every early exit ends the chain by fully exhausting the attacker, including when the
        // target has died.
        if (target == null || numTimes == 0 || target.IsDead() || attacker.IsDead() || !attacker.CanAttack())
        {
            attacker.ExhaustByAttack();
            return;
        }

        int damage = GetAttackDamage(new AttackContext(attacker._stats, target._stats, origPath, false));
        var action = CreateAttackAction(attacker, target, damage);

        // Each individual strike costs the attacker only one action point and a share of movement
        // (with double strike every second one); full exhaustion happens when the chain ends.
        if (numTimes % 2 == 1 || !attacker.HasPassive<DoubleStrike>())
            attacker.ExhaustByDefense();

        ui.SetAction(action, (state) =>
        {
            // Counter permission is checked again after each strike. Without it, the next strike
            // follows directly.
            bool canBeCountered = CanBeCountered(attacker.GetUnitStats(), target.GetUnitStats(), origPath);
            
            if (canBeCountered)
            {
                AfterAttack(ui, attacker, target, numTimes - 1);
            }
            else
            {
                Attack(ui, attacker, target, numTimes - 1, origPath);
            }
        });
    }

    protected virtual void StartAttack(GameUIController ui, BattleUnitController attacker, BattleUnitController target, int numTimes, Path origPath=null)
    {
        bool canBeCountered = CanBeCountered(attacker.GetUnitStats(), target.GetUnitStats(), origPath);

        // A defender with first strike hits before the attacker's first blow, unless the attacker
        // also has first strike.
        if (canBeCountered && target.GetUnitStats().HasPassive<FirstStrike>() && !attacker.GetUnitStats().HasPassive<FirstStrike>())
        {
            AfterAttack(ui, attacker, target, numTimes);
        }
        else
        {
            Attack(ui, attacker, target, numTimes, origPath);
        }
    }

    protected virtual string MovementEffect(BattleUnitController unit, Path path)
    {
        return _movementEffectName;
    }

    protected bool TryMove(GameUIController ui, BattleUnitController unit, GameObject selection, Path path)
    {
        // Moving needs a unit, a path and enough movement for the current hex's move cost.
        if (unit == null || path == null || !unit.CanMove())
            return false;

        // Can't move
        var move = new MoveAction(unit, path, MovementEffect(unit, path));
        if (!move.CanMove())
            return false;

        // Have action
        var target = Ability.GetOccupyingObject<BattleUnitController>(selection);
        GameUIController.ActionHandler hnd = null;
        if (target)
        {
            // The full path is kept for the attack, while the last step, the target's own hex, is
            // dropped so the unit stops beside it.
            Path origPath = new Path(path);
            path.RemoveLast();

            // When attack, start attacking at the end of animation
            hnd = (state) => TryAttack(ui, unit, selection, origPath);
        }

        // Start action
        ui.SetAction(move, hnd);
        return true;
    }

    public bool TryAttack(GameUIController ui, BattleUnitController unit, GameObject selection, Path path)
    {
        var target = Ability.GetOccupyingObject<BattleUnitController>(selection);
        var hex = Ability.GetHex(selection);

        // Check valid attack target
        if (CanAttack(unit, target, hex))
        {
            unit.Cancel();

            // CalcNumAttacks sets the chain length, and the full path is handed to the strikes as
            // origPath.
            StartAttack(ui, unit, target, CalcNumAttacks(unit), path);
            return true;
        }

        return false;
    }

    public override AbilityReturn DoAction(GameObject selection, GameUIController ui)
    {
        if (ui.SelectedUnit())
        {
            var unit = ui.SelectedUnit().GetComponent<BattleUnitController>();
            var target = Ability.GetOccupyingObject<BattleUnitController>(selection);

            // Try to attack
            if (TryAttack(ui, unit, selection, unit.SelectedPath))
            {
                return AbilityReturn.CanDeselect;
            }

            // Try to move instead
            if (TryMove(ui, unit, selection, unit.SelectedPath))
            {
                // Moving toward a target keeps the ability active because the attack still
                // follows. A plain move completes it.
                return target != null ? AbilityReturn.IsActive : AbilityReturn.IsCompleted;
            }
        }

        return AbilityReturn.Failed;
    }
    #endregion
}

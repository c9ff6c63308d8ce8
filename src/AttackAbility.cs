/*
 * Computes and previews the damage of unit attacks in battle. AttackContext bundles the attacker,
 * target, optional path and counter flag that the damage methods share. GetAttack adds passive
 * bonuses to the melee attack. CalcBaseDamage subtracts defense or resistance and halves the
 * result once per blocking hex on a ranged path. CalcDamage floors that at 1, multiplies it by the
 * unit count and lets the target apply its own reduction, and GetAttackDamage rolls against the
 * block chance first. Highlight runs the same calculation to fill the attack preview, and Create
 * loads an ability from the attacks list XML.
 */
using UnityEngine;
using System;
using System.Xml;

public class AttackContext
{
    public UnitStats attacker;
    public UnitStats target;
    public Path path;
    public bool isCounter;

    public AttackContext(UnitStats attacker, UnitStats target, Path path = null, bool isCounter = false)
    {
        this.attacker = attacker;
        this.target = target;
        this.path = path;
        this.isCounter = isCounter;
    }
}

abstract public class AttackAbility : UnitAbility
{
    protected string _animationName = "Attack";
    /// <summary>
    /// A range of 1 means adjacent targets only; any value above 1 makes IsRanged true and lets the
    /// hex range bonus apply in GetRange.
    /// </summary>
    protected int _range = 1;
    protected DamageType _damageType = DamageType.Meele;

    public DamageType GetDamageType()
    {
        return _damageType;
    }

    public bool IsRanged()
    {
        return _range > 1;
    }

    /// <summary>
    /// Ranged abilities add the range bonus of the hex the unit stands on, then the total is capped
    /// by the unit's MaxRange. For example, _range 4, hex bonus 2 and MaxRange 5 give 5. Melee
    /// abilities get no hex bonus but are still capped.
    /// </summary>
    public override int GetRange(GameObjectController unit)
    {
        BattleHexagonController hex = unit != null && unit.Hex != null ? unit.Hex.GetComponent<BattleHexagonController>() : null;
        BattleUnitController  battleUnit = unit != null ? unit.GetComponent<BattleUnitController>() : null;
        int range = _range + (IsRanged() && hex ? hex.GetRangeBonus() : 0);
        if (battleUnit != null && range > battleUnit.GetUnitStats().MaxRange())
        {
            range = battleUnit.GetUnitStats().MaxRange();
        }
        return range;
    }

    public bool IsInRange(MovingUnitController unit, HexagonController hex)
    {
        if (unit == null || hex == null)
        {
            return false;
        }
        float dist = MapController.FlyDistance(unit.Hex, hex);
        // A distance exactly equal to the range still counts as in range.
        return dist <= GetRange(unit);
    }

    public bool IsInRange(MovingUnitController unit, TargetController target)
    {
        return IsInRange(unit, target != null ? target.Hex : null);
    }

    /// <summary>
    /// Range is checked against the hex argument, not the target's own hex, so the caller decides
    /// which hex stands for the target.
    /// </summary>
    public bool CanAttack(BattleUnitController unit, TargetController tgt, HexagonController hex)
    {
        return tgt != null && tgt.IsDead() == false &&
               this.IsInRange(unit, hex) == true && unit.CanAttack() == true;
    }

    virtual protected bool IsActionValid(GameUIController ui)
    {
        BattleUnitController activeUnit = ui.SelectedUnit() as BattleUnitController;
        // GetActionPoints(0) asks for points with no extra exhaustion; zero or less rejects the
        // action, and only a human owner is shown the message.
        if (activeUnit.GetActionPoints(0) <= 0)
        {
            if (ui.SelectedUnit().GetOwner().IsHuman() == true)
            {
                TitleManager.CreateMessage(Localization.Get("$GUI_BATTLE_UNIT_UNABLE_MOVE", activeUnit.GetUnitStats()));
            }
            return false;
        }
        return true;
    }

    override public SelectionFlag GetSelectionFlag()
    {
        return SelectionFlag.EnemyOrEmpty;
    }

    /// <summary>
    /// Bonuses are gathered only when a target exists, and each AttackBonusPassive gets the same
    /// unmodified base attack, so the bonuses add up rather than compound.
    /// </summary>
    virtual public int GetAttack(AttackContext ac)
    {
        int attack = ac.attacker.MeeleAttack();
        int bonusAttack = 0;
        if (ac.target != null)
        {
            foreach (PassiveAbility ab in ac.attacker.Passives)
            {
                AttackBonusPassive bonus = ab as AttackBonusPassive;
                if (bonus != null)
                {
                    bonusAttack += bonus.CalcBonusAttack(ac, attack);
                }
            }
        }
        return attack + bonusAttack;
    }

    /// <summary>
    /// isFirst marks the hex right after the shooter. A terrain blocker counts on every hex but
    /// that first one. An occupant blocks if it has no TargetController or is alive, but on the
    /// first hex only a fortification occupant blocks.
    /// </summary>
    public static bool BlocksRanged(HexagonController hex, bool isFirst)
    {
        if (hex.BlocksRangedAttacks() == true && isFirst == false)
        {
            return true;
        }
        GameObjectController unit = hex.OccupiedBy;
        if (unit)
        {
            bool blocking = unit.GetComponent<TargetController>() == null || unit.GetComponent<TargetController>().IsDead() == false;
            bool isFirstNonFortification = isFirst && unit.GetComponent<FortificationController>() == null;
            if (blocking == true && isFirstNonFortification == false)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A range bonus above 2 on the path's first hex counts as higher ground, and that lets
    /// CalcBaseDamage skip the blocking penalty.
    /// </summary>
    public static bool ShootingFromHigherGround(Path path)
    {
        if (path == null || path._type != Path.PathType.RANGED)
        {
            return false;
        }
        BattleHexagonController start = path._path[0].GetComponent<BattleHexagonController>();
        return start != null && start.GetRangeBonus() > 2;
    }

    virtual protected int CalcBaseDamage(AttackContext ac)
    {
        // Magic is reduced by resistance and every other damage type by defense. The value is kept
        // as a float so that the halving below keeps its fractions until the final cast.
        float attackModifier = this.GetAttack(ac) - (_damageType == DamageType.Magic ? ac.target.Resistence() : ac.target.Defense());
        if (ac.path != null && ac.path._type == Path.PathType.RANGED &&
            AttackAbility.ShootingFromHigherGround(ac.path) == false && ac.attacker.HasPassive<GuidedArrows>() == false)
        {
            // Only interior hexes are checked, since index 0 is the shooter's hex and the last
            // index is the target's. Each blocker halves the value: attack 10 minus defense 2
            // gives 8, and two blockers make it 2.
            for (int i = 1; i < ac.path.GetLength() - 1; i++)
            {
                if (AttackAbility.BlocksRanged(Ability.GetHex(ac.path._path[i]), i == 1))
                {
                    attackModifier *= 0.5f;
                }
            }
        }
        // The cast truncates toward zero; the result may be zero or negative, which CalcDamage
        // raises to 1.
        return (int) attackModifier;
    }

    public int CalcDamage(AttackContext ac)
    {
        int damage = CalcBaseDamage(ac);
        // Sets a minimum of 1 per creature before the count is applied. For example, a base of -3
        // becomes 1, and a count of 12 then gives 12 before CalcRealDamage.
        if (damage < 1)
        {
            damage = 1;
        }
        damage *= ac.attacker.GetCount();
        damage = ac.target.CalcRealDamage(damage, _damageType);
        return damage;
    }

    public int GetAttackDamage(AttackContext ac)
    {
        // The float overload of Random.Range can return both ends. The attack hits only when the
        // roll is strictly above BlockChance, so a block chance of 1 blocks every attack.
        float randomBlock = UnityEngine.Random.Range(0f, 1f);
        bool hitResult = randomBlock > ac.target.BlockChance();
        return hitResult == true ? this.CalcDamage(ac) : 0;
    }

    virtual public int CalcNumAttacks(BattleUnitController attacker, int additionalExhaust = 0)
    {
        int attacks = attacker.GetActionPoints(additionalExhaust);
        // Double strike strikes twice for each action point.
        return attacker.HasPassive<DoubleStrike>() ? 2 * attacks : attacks;
    }

    virtual public IAction CreateAttackAction(BattleUnitController attacker, BattleUnitController target, int damage)
    {
        return null;
    }

    public override void Highlight(GameUIController ui)
    {
        base.Highlight(ui);
        BattleUIController battleUI = ui as BattleUIController;
        BattleUnitController attacker = ui.SelectedUnit() as BattleUnitController;
        if (attacker == null)
        {
            return;
        }

        Path path = ui.SelectedUnit().SelectedPath;
        HexagonController highlightedHex = ui.GetAbilityTarget();
        BattleUnitController defender = Ability.GetOccupyingObject<BattleUnitController>(highlightedHex ? highlightedHex.gameObject : null);
        if (defender != null && path != null && path._type != Path.PathType.NONE)
        {
            int moveCost = path.GetMoveCost();
            // For a melee path the move cost is charged as extra exhaustion when counting attacks.
            // If the unit lacks the moves to walk the path, the preview shows zero attacks.
            int attacksNum = this.CalcNumAttacks(attacker, path._type == Path.PathType.MEELE ? path.GetMoveCost() : 0);
            if (path._type == Path.PathType.MEELE && moveCost > attacker.Moves)
            {
                attacksNum = 0;
            }
            // The preview uses CalcDamage rather than GetAttackDamage, so it shows damage on a hit
            // without the block roll.
            int damage = this.CalcDamage(new AttackContext(attacker._stats, defender._stats, path, false));
            battleUI._attackPreview.Show(defender, attacksNum, damage, attacker._stats.GetAttackType());
        }
        else
        {
            battleUI._attackPreview.Hide();
        }
    }

    override protected void LoadAttribute(XmlNode node)
    {
        switch (node.Name)
        {
        case "animation":
            this._animationName = node.InnerText;
            break;
        case "damageType":
            // Enum.Parse throws when the text is not a DamageType name, and it matches
            // case-sensitively.
            this._damageType = (DamageType) Enum.Parse(typeof(DamageType), node.InnerText);
            break;
        default:
            base.LoadAttribute(node);
            break;
        }
    }

    public static Ability Create(string name)
    {
        // The node is chosen by its name attribute, which must equal the given name exactly.
        XmlNode node = XmlHelper.LoadXml("spells/AttacksList", "ability[@name='" + name + "']");
        return Ability.Create (node);
    }
}

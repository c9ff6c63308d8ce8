/*
 * Holds the stats of one stack of identical units. Base values come from the XML child elements of
 * a unit definition, and a list of passive abilities adds bonuses that are summed again on every
 * query. Current lives, moves and mana are stored apart from their maxima, which are recomputed
 * from the base values plus the passives. For that reason PassiveAdd and PassiveRemove shift the
 * current values when the maxima change. _count units share a single _lives value for the front
 * unit, and Damage and Heal convert between that value and the stack's total lives. Save data
 * keeps only the current values that differ from their maxima, plus the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class UnitStats : IPassiveSource, IAnnotationParser
{
    public enum Movement { WALKING, FLOATING, FLYING }
    public enum Type {UNIT, HERO, FORTIFICATION}

	protected string _title;
	protected string _faction;
    protected string _name;
    /// <summary>
    /// Starting value for both lives fields, kept when the definition has no "lives" element.
    /// </summary>
    protected int _maxLives = 10;
    protected int _lives = 10;
    protected Movement _movementType;
	protected int _maxMoves;
	protected int _moves;
	protected int _defense;
	protected int _resistence;
	protected int _meeleBonus;
	protected int _rangedBonus;
    protected int _level;
    protected int _mana;
    protected int _maxMana;

    /// <summary>
    /// Number of units in the stack; only the front unit can be partly damaged, and _lives holds
    /// its lives.
    /// </summary>
    public int _count = 1;
    /// <summary>
    /// Snapshot taken by OnBattleStart, so ExperienceFor and GoldFor reward the stack's size at the
    /// start of the battle rather than what survived.
    /// </summary>
    public int _lastBattleCount = 1;

    public int _goldCost;

    /// <summary>
    /// Maps an event name to a pair of (type, name) read from "fx" elements.
    /// </summary>
    protected Dictionary<string, Tuple<string, string>> _effects = new Dictionary<string, Tuple<string, string>>();
    protected List<PassiveAbility> _passives = new List<PassiveAbility>();
    protected List<Ability> _abilities = new List<Ability>();
    protected List<MagicAbility> _spells = new List<MagicAbility>();
    public AttackAbility MainAttackAbility = null;

    protected UnitStats() { }

    /// <summary>
    /// The new lists hold the same ability and spell objects, while each passive is re-instantiated
    /// so its state is not shared with the source unit; the _effects dictionary is shared by
    /// reference.
    /// </summary>
    protected UnitStats(UnitStats unit)
    {
        _name = unit._name;
        _faction = unit._faction;
        _title = unit._title;
        _lives = unit._lives;
        _maxLives = unit._maxLives;
        _mana = unit._mana;
        _maxMana = unit._maxMana;
        _meeleBonus = unit._meeleBonus;
        _rangedBonus = unit._rangedBonus;
        _defense = unit._defense;
        _moves = unit._moves;
        _maxMoves = unit._maxMoves;
        _level = unit._level;
        _goldCost = unit._goldCost;
        _movementType = unit._movementType;
        MainAttackAbility = unit.MainAttackAbility;

        _abilities = new List<Ability>(unit._abilities);
        _spells = new List<MagicAbility>(unit._spells);
        foreach (PassiveAbility passive in unit._passives)
        {
            _passives.Add(passive.Instantiate());
        }
        _effects = unit._effects;
    }

    /// <summary>
    /// Each child element goes through the virtual LoadAttribute, so subclasses can handle extra
    /// element names.
    /// </summary>
    public UnitStats(Faction faction, XmlNode node)
    {
        _faction = faction.GetName();
        _name =	XmlHelper.GetAttr (node, "name", null);
		foreach (XmlNode child in node)
		{
            LoadAttribute(child);
        }
    }

    public Tuple<string, string> GetEffect(string eventName)
    {
        return _effects.ContainsKey(eventName) ? _effects[eventName] : null;
    }

    public List<PassiveAbility> Passives { get { return _passives; } }
    public PassiveAbility.Priority GetPriority() { return PassiveAbility.Priority.Base; }
    /// <summary>
    /// Returns the new instance, or null when the passive is null or one with the same name is
    /// already present; a duplicate only refreshes the existing one, and only if the new source's
    /// priority is at least as high. A new passive raises current lives and mana by its bonus,
    /// capped at the new maxima, and non-battle passives also change current moves: with 4 moves,
    /// +2 and a 1.5 multiplier, the result is (4+2)*1.5 = 9.
    /// </summary>
    public PassiveAbility PassiveAdd(PassiveAbility passive)
    {
        if (passive == null)
        {
            return null;
        }
        int present = _passives.FindIndex(p => p.Name == passive.Name);
        if (present >= 0)
        {
            if (((int)passive._source.GetPriority()) >= ((int)_passives[present]._source.GetPriority()))
            {
                _passives[present].Refresh();
            }
            return null;
        }
        var p = passive.Instantiate();
        _passives.Add(p);
        _lives = Mathf.Min(_lives+p.Lives, GetMaxLives());
        _mana = Mathf.Min(_mana+p.Mana, GetMaxMana());
        if (!p.IsBattlePassive())
        {
            _moves += p.Moves;
            _moves = (int)(p.MovementMult * _moves);
        }
        return p;
    }
    
    public void PassiveRemove(PassiveAbility passive)
    {
        // Maxima are taken before and after removal, and the current value moves by the
        // difference: if max moves drops from 9 to 6, current moves go from 5 to 2. Lives can fall
        // to zero or below this way, but mana is not adjusted.
        var oldMoves = GetMaxMoves();
        var oldLives = GetMaxLives();
        _passives.Remove(passive);
        if (oldMoves != GetMaxMoves())
        {
            _moves += GetMaxMoves() - oldMoves;
        }
        if (oldLives != GetMaxLives())
        {
            _lives += GetMaxLives() - oldLives;
        }
    }

    public void RemoveBattlePassives()
    {
        // Current lives, moves and mana are left as they are here.
        _passives.RemoveAll(p => p.IsBattlePassive());
    }

    public List<Ability> Abilities { get { return _abilities; } }
    public List<MagicAbility> Spells { get { return _spells; } }

    public MeeleAttackAbility GetMeeleAttackAbility()
    {
        return _abilities.Find(abi => abi as MeeleAttackAbility != null) as MeeleAttackAbility;
    }

    public void OnBattleStart()
    {
        _lastBattleCount = _count;
    }

    /// <summary>
    /// Integer division on the gold cost: 60 gold gives 10 at level 3, 7 at level 2 and 6 at any
    /// other level.
    /// </summary>
    public virtual int UpkeepPerUnit()
    {
        int result = _goldCost;
        if (_level == 3)
        {
            result /= 6;
        }
        else if (_level == 2)
        {
            result /= 8;
        }
        else
        {
            result /= 10;
        }
        return result;
    }

    public virtual int GetIncome(PlayerController player, ResourceType resource)
    {
        var result = 0;
        foreach (PassiveAbility p in _passives)
        {
            result += p.GetIncome(player, resource);
        }
        return result;
    }

    public float BlockChance()
    {
        // Treats each block chance as independent, combining them as 1-(1-a)(1-b): 0.5 and 0.2
        // give 0.5, then 0.5+0.2-0.5*0.2 = 0.6.
        return _passives.Aggregate(0.0f, (res, abi) => res + abi.BlockChance - res*abi.BlockChance);
    }
    
    public int Defense()
    {
        return _defense + _passives.Sum(p => p.Defense);
    }

    public int Resistence()
    {
        return _resistence + _passives.Sum(p => p.Resistence);
    }

    public int MeeleAttack()
    {
        return _meeleBonus + _passives.Sum(p => p.MeeleAttack);
    }

    public int RangedAttack()
    {
        return _rangedBonus + _passives.Sum(p => p.RangedAttack);
    }

    public int MaxRange()
    {
        // The tightest LimitRange among all passives wins; 100 is used only when the unit has no
        // passives.
        return _passives.Count > 0 ? _passives.Min(p => p.LimitRange) : 100;
    }
    
    /// <summary>
    /// Resist fractions add up across passives, and other damage types get no resistance.
    /// </summary>
    public float DamageResist(DamageType type)
    {
        if (type == DamageType.Meele)
        {
            return _passives.Sum(p => p.MeeleResist);
        }
        else if (type == DamageType.Ranged)
        {
            return _passives.Sum(p => p.RangedResist);
        }
        else if (type == DamageType.Magic)
        {
            return _passives.Sum(p => p.MagicResist);
        }
        return 0.0f;
    }

    public int GetMoves() { return Mathf.Max(_moves, 0); }
    /// <summary>
    /// Flat bonuses are added before the product of all multipliers is applied, and the result is
    /// truncated: base 4, +2 and x1.5 give 9.
    /// </summary>
    public int GetMaxMoves() { return (int)((_maxMoves + _passives.Sum(p => p.Moves)) * _passives.Aggregate(1f, (res, abi) => res * abi.MovementMult)); }
    /// <summary>
    /// Every unit has 2 action points before passive bonuses, and the total never goes below zero.
    /// </summary>
    public int GetMaxActionPoints() { return Mathf.Max(2 + _passives.Sum(p => p.ActionPoints), 0); }
    public int GetLives() { return Mathf.Max(_lives, 0); }
    public int GetMaxLives()
    {
        return _maxLives + _passives.Sum(p =>p.Lives);
    }

    public int GetTotalLives()
    {
        // Front unit plus full units behind it: a count of 3, max 10 and _lives 4 give 4 + 2*10 =
        // 24.
        return _lives + (_count - 1) * GetMaxLives();
    }

    public int GetMana() { return _mana; }
    public int GetMaxMana()
    {
        return _maxMana + _passives.Sum(p => p.Mana); 
    }

    public virtual int Level { get { return _level; } }
    public string Title { get { return Localization.Get(_title); } }
    public string GetTitleKey()
    {
        return _title;
    }
    public string UnitFaction { get { return _faction; } }
    public string Name { get { return _name; } }
    public bool IsDead() { return GetLives() <= 0; }

    public float GetStrength()
    {
        // Uses base attack and defense without passive bonuses, scaled by the count, plus total
        // lives.
        float result = _count * (_defense + _meeleBonus + _rangedBonus);
        result += GetTotalLives();
        return result;
    }

    public virtual int ExperienceFor()
    {
        return(_lastBattleCount * Level * 10);
    }

    public virtual int GoldFor()
    {
        return (_lastBattleCount * UpkeepPerUnit());
    }

    public virtual Type GetUnitType() { return Type.UNIT; }

    public int GetCount() { return _count; }
    public int GetLastBattleCount() { return _lastBattleCount; }
    /// <summary>
    /// Floating units are reported as flying, so callers see only WALKING or FLYING.
    /// </summary>
    public Movement GetMovementType() {return _movementType == Movement.FLOATING ? Movement.FLYING : _movementType; }
    public string GetAttackType() { return RangedAttack() > 0 ? "ranged" : "meele"; }

    public int CalcRealDamage(int damage, DamageType type)
    {
        var damageRes = DamageResist(type);
        // The factor is 1.01 minus the summed resist, then rounded: 10 damage at 0.5 resist gives
        // 5.1, so 5, and at no resist 10.1 gives 10.
        return Mathf.RoundToInt((1.01f - damageRes) * damage);
    }

    /// <summary>
    /// Works on the stack's pooled lives. With a count of 3, max 10 and _lives 4 there are 24
    /// total: 15 damage leaves 9, giving a count of 0 and _lives 9, which then becomes a count of
    /// 1. 4 damage leaves 20, giving a count of 2 and _lives 0, which is reset to a full 10. 30
    /// damage leaves -6, so the count is 0 and _lives is -6, which GetLives reports as 0.
    /// </summary>
    public void Damage(int damage)
    {
        int maxLives = GetMaxLives();
        int totalLives = Mathf.Max(0,_count - 1) * maxLives + _lives;
        totalLives -= damage;
        _count = Math.Max(totalLives / maxLives, 0);
        _lives = totalLives - _count * maxLives;
        if (_lives > 0)
        {
            _count += 1;
        }
        else if (_count > 0)
        {
            _lives = maxLives;
        }
    }

    public void Heal(int amount)
    {
        // Heals only the front unit up to max lives; lost units are not restored, but an empty
        // stack is revived to one unit.
        _lives = Mathf.Min(amount + Mathf.Max(_lives, 0), GetMaxLives());
        if (_lives > 0 && _count == 0)
        {
            _count = 1;
        }
    }

    public void Exhaust(int movePoints)
    {
        _moves = Math.Max(_moves - movePoints, 0);
    }

    public void DecreaseMana(int manaPoints)
    {
        _mana -= manaPoints;
    }

    public T GetPassive<T>() where T : PassiveAbility
    {
        return _passives.Find(p => (p as T) != null) as T;
    }

    public bool HasPassive<T>() where T : PassiveAbility
    {
        return _passives.Exists(p => (p as T) != null);
    }

    /// <summary>
    /// Merges a stack of the same name and faction into this one, and the merged stack takes the
    /// lower current lives and moves of the two.
    /// </summary>
    public bool AddUnit(UnitStats unit) 
    {
        if (!EqualType(this, unit))
        {
            return false;
        }
        _count += unit.GetCount();
		_lives = Math.Min (GetLives (), unit.GetLives ());
        _moves = Math.Min(GetMoves(), unit.GetMoves());
        return true;
    }

	public static bool EqualType(UnitStats a, UnitStats b)
	{
		return a.Name == b.Name && a.UnitFaction == b.UnitFaction;
    }

    /// <summary>
    /// Returns null for an unknown faction or type; otherwise the unit gets the given count.
    /// </summary>
    public static UnitStats Create(string faction, string type, int count = 1)
    {
        UnitStats unit = UnitStatsProvider.GetUnit(faction, type);
        if (unit != null)
            unit._count = count;
        return unit;
    }

    public virtual UnitStats Clone()
    {
        return new UnitStats(this);
    }

    /// <summary>
    /// A later element with the same event name replaces an earlier one.
    /// </summary>
    void LoadFx(XmlNode node)
    {
        foreach (XmlNode child in node)
        {
            var eventName = XmlHelper.GetAttr(child, "event");
            _effects[eventName] = new Tuple<string, string>(XmlHelper.GetAttr(child, "type"), XmlHelper.GetAttr(child, "name"));
        }
    }

    /// <summary>
    /// Lives, mana and movement set both the current value and the maximum, passing the previous
    /// value as the default. Passives are added directly, bypassing PassiveAdd's adjustment of
    /// current values. The first attack ability becomes MainAttackAbility. "events" is ignored
    /// without a message, while other unknown names are printed and skipped.
    /// </summary>
    protected virtual void LoadAttribute(XmlNode node)
    {
        switch (node.Name)
        {
            case "title":
                {
                    _title = node.InnerText;
                }
                break;
            case "lives":
                {
                    _maxLives = _lives = XmlHelper.GetInt(node, _maxLives);
                }
                break;
            case "mana":
                {
                    _maxMana = _mana = XmlHelper.GetInt(node, _maxMana);
                }
                break;
            case "defense":
                {
                    _defense = XmlHelper.GetInt(node, _defense);

                }
                break;
            case "meeleBonus":
                {
                    _meeleBonus = XmlHelper.GetInt(node, _meeleBonus);
                }
                break;
            case "rangedBonus":
                {
                    _rangedBonus = XmlHelper.GetInt(node, _rangedBonus);
                }
                break;
            case "movement":
                {
                    _moves = _maxMoves = XmlHelper.GetInt(node, _maxMoves);
                }
                break;
            case "level":
                {
                    _level = XmlHelper.GetInt(node, _level);
                }
                break;
            case "cost":
                {
                    _goldCost = XmlHelper.GetAttrInt(node, "gold");
                }
                break;
            case "movementType":
                {
                    _movementType = node.InnerText.ToEnum(true, Movement.WALKING);
                }
                break;
            case "attackAbility":
                {
                    var ability = AttackAbility.Create(node.InnerText);
                    _abilities.Add(ability);
                    if (MainAttackAbility == null)
                    {
                        MainAttackAbility = ability as AttackAbility;
                    }
                }
                break;
            case "spell":
                {
                    MagicAbility spell = ConfigStatsProvider.GetSpell(node.InnerText);
                    if (spell != null)
                    {
                        _spells.Add(spell);
                    }
                }
                break;

            case "passive":
                {
                    PassiveAbility ability = PassiveAbility.Create(node.InnerText, this);
                    if (ability != null)
                    {
                        _passives.Add(ability);
                    }
                }
                break;
            case "ability":
                {
                    _abilities.Add(Ability.Create(node) as UnitAbility);
                }
                break;
            case "fx":
                {
                    LoadFx(node);
                }
                break;
            case "events":
                break;
            default:
                {
                    MonoBehaviour.print("Unkonwn node type "+node.Name);
                }
                break;
        }
    }

    public void RefreshMoves()
    {
        // Bonuses from passives (artifacts, levels) count, as in GetMaxMoves.
        _moves = GetMaxMoves();
    }

    /// <summary>
    /// Resets to the base maximum, without passive mana bonuses.
    /// </summary>
    public void RefreshMana ()
    {
        _mana = _maxMana;
    }

    /// <summary>
    /// Annotations it does not recognize come back unchanged.
    /// </summary>
    public string ParseAnnotation(string annotation)
    {
        if (annotation == "unitName")
        {
            return Title;
        }
        else if (annotation == "unitLevel")
        {
            return Level.ToString();
        }
        return annotation;
    }

    /// <summary>
    /// Moves, lives and mana are written only when they differ from their current maxima, and
    /// Deserialize keeps the existing field values for missing attributes. Restoring therefore
    /// relies on a unit whose current values match those maxima.
    /// </summary>
    protected void SerializeStats(XmlWriter writer)
    {
        writer.WriteAttributeString("faction", _faction);
        writer.WriteAttributeString("type", _name);
        if (_moves != GetMaxMoves())
        {
            writer.WriteAttributeString("moves", "" + _moves);
        }
        if (_lives != GetMaxLives())
        {
            writer.WriteAttributeString("lives", "" + _lives);
        }
        if (_mana != GetMaxMana())
        {
            writer.WriteAttributeString("mana", "" + _mana);
        }
        writer.WriteAttributeString("count", "" + _count);
    }

    public virtual void Serialize(XmlWriter writer)
    {
        writer.WriteStartElement("unit");
        SerializeStats(writer);
        writer.WriteEndElement();

    }

    /// <summary>
    /// Missing attributes leave the corresponding fields as they were.
    /// </summary>
    public virtual void Deserialize(XmlNode node)
    {
        _moves = XmlHelper.GetAttrInt(node, "moves", _moves);
        _lives = XmlHelper.GetAttrInt(node, "lives", _lives);
        _mana = XmlHelper.GetAttrInt(node, "mana", _mana);
        _count = XmlHelper.GetAttrInt(node, "count", _count);
    }
}
/// <summary>
/// Mutable pair used for effect entries; Set replaces both values.
/// </summary>
public class Tuple<T1, T2>
{
	public Tuple(T1 first, T2 second)
	{
		First = first;
		Second = second;
	}
	
	public T1 First { get; private set; }
	public T2 Second { get; private set; }
	
	public void Set(T1 first, T2 second) 
	{
		First = first;
		Second = second;
	}
	
	/// <summary>
	/// Equal when both members are equal by their own Equals; the hash code sums the two members'
	/// hash codes.
	/// </summary>
	public override bool Equals(object obj)
	{
		Tuple<T1, T2> tuple = obj as Tuple<T1, T2>;
		return tuple != null && First.Equals(tuple.First) && Second.Equals(tuple.Second);
	}
	
	public override int GetHashCode()
	{
		return First.GetHashCode() + Second.GetHashCode();
	}
}

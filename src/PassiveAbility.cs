using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FX;

/// <summary>
/// A unit passive ability.
/// </summary>
public class PassiveAbility : Ability, IPassiveSource
{
	/// <summary>
	/// Order matters to callers that compare priorities; Base marks passives whose move and action
	/// point bonuses OnCreate skips.
	/// </summary>
	public enum Priority { None, Spell, Spell_External, Fortification, Artifact, Base, };

	/// Units stats.
	public int Defense;
	public int Resistence;
	public float MeeleResist, RangedResist, MagicResist;
	public int MeeleAttack;
	public int RangedAttack;
	public int DamagePerRound;
	public int ActionPoints;
	public int Lives;
	public int Mana;
	public int Moves;
	public int LimitRange = 100;
	public float BlockChance;
	public float MovementMult = 1.0f;
	public bool _destroyOnHit = false;

	/// Resources income per turn for town owner.
	protected int _goldIncome;
	protected int _manaIncome;

	/// Ability source.
	public IPassiveSource _source;

	/// List of special effect modifiers, such as enchantments.
	protected List<Tuple<string, string>> _effects = new List<Tuple<string, string>> ();

	/// Protected ctor to prevent instantiation.
	protected PassiveAbility ()
	{
	}

	/// Creates an instance of this passive ability for attaching to an unit.
	public virtual PassiveAbility Instantiate ()
	{
		// Returns the shared instance itself, so every unit holding it shares one object and one
		// set of field values.
		return this;
	}

	/// Clones the given instance.
	public virtual void Clone (PassiveAbility src)
	{
		this._name = src._name;
		this._source = src._source;

		this.Defense = src.Defense;
		this.Resistence = src.Resistence;
		this.MeeleResist = src.MeeleResist;
		this.RangedResist = src.RangedResist;
		this.MagicResist = src.MagicResist;
		this.MeeleAttack = src.MeeleAttack;
		this.RangedAttack = src.RangedAttack;
		this.DamagePerRound = src.DamagePerRound;
		this.ActionPoints = src.ActionPoints;
		this.Lives = src.Lives;
		this.Mana = src.Mana;
		this.Moves = src.Moves;
		this.LimitRange = src.LimitRange;
		this.BlockChance = src.BlockChance;
		this.MovementMult = src.MovementMult;
		this._goldIncome = src._goldIncome;
		this._manaIncome = src._manaIncome;
		this._destroyOnHit = src._destroyOnHit;
		// The effects list is shared by reference, so adding to it on a clone also changes the
		// source.
		this._effects = src._effects;
	}

	/// Refreshes passive properties.
	public virtual void Refresh ()
	{
	}

	/// Gets a localized name.
	public override string GetLocalizedName ()
	{
		return Localization.Get ("$PASSIVES_" + _name);
	}

	/// Gets a localized info.
	public virtual string GetLocalizedInfo ()
	{
		return Localization.Get ("$PASSIVES_" + _name + "_INFO");
	}

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (System.Xml.XmlNode node)
	{
		switch (node.Name.ToLower ()) {
		case "meeleattack":
			MeeleAttack = XmlHelper.GetInt (node);
			break;
		case "rangedattack":
			RangedAttack = XmlHelper.GetInt (node);
			break;
		case "defense":
			Defense = XmlHelper.GetInt (node);
			break;
		case "resistence":
			Resistence = XmlHelper.GetInt (node);
			break;
		case "meeleresist":
			// Float stats pass their current value as the fallback, so a bad or empty node keeps
			// the prior value.
			MeeleResist = XmlHelper.GetFloat (node, MeeleResist);
			break;
		case "rangedresist":
			RangedResist = XmlHelper.GetFloat (node, RangedResist);
			break;
		case "magicresist":
			MagicResist = XmlHelper.GetFloat (node, MagicResist);
			break;
		case "damageperround":
			DamagePerRound = XmlHelper.GetInt (node);
			break;
		case "actionpoints":
			ActionPoints = XmlHelper.GetInt (node);
			break;
		case "lives":
			Lives = XmlHelper.GetInt (node);
			break;
		case "mana":
			Mana = XmlHelper.GetInt (node);
			break;
		case "moves":
			Moves = XmlHelper.GetInt (node);
			break;
		case "limitrange":
			// Falls back to the current value, 100 unless set earlier.
			LimitRange = XmlHelper.GetInt (node, LimitRange);
			break;
		case "blockchance":
			BlockChance = XmlHelper.GetFloat (node, BlockChance);
			break;
		case "movementmult":
			MovementMult = XmlHelper.GetFloat (node, MovementMult);
			break;
		case "destroyonhit":
			_destroyOnHit = XmlHelper.GetBool (node);
			break;
		case "goldincome":
			_goldIncome = XmlHelper.GetInt (node);
			break;
		case "manaincome":
			_manaIncome = XmlHelper.GetInt (node);
			break;
		// Each effect node appends a (type, name) pair; repeated nodes accumulate rather than
		// replace.
		case "effect":
			_effects.Add (
				new Tuple<string, string> (
					XmlHelper.GetAttr (node, "type"),
					XmlHelper.GetAttr (node, "name")));
			break;
		default:
			// Unknown tags go to the base, which only prints a warning.
			base.LoadAttribute (node);
			break;
		}
	}

	/// Called when an attached unit is created.
	public virtual void OnCreate (BattleUnitController unit)
	{
		// Refresh runs first so buffs reset their remaining turns before any bonus is applied.
		Refresh ();

		// Base passives skip these bonuses here, so they are not added on top of the unit's base
		// stats.
		if (_source.GetPriority () != Priority.Base) {
			if (MovementMult != 1.0f || Moves != 0) {
				// Flat moves are added before the multiplier, e.g. 10 moves plus 2 with 1.5 gives
				// (int)18.0 = 18; the cast truncates.
				unit.SetMoves ((int)(MovementMult * (unit.Moves + Moves)));
			}
			if (ActionPoints != 0) {
				unit.SetActionPoints (unit.GetActionPoints (0) + ActionPoints);
			}
		}
	}

	/// Called when an attached unit is dead.
	public virtual void OnDeath (BattleUnitController unit)
	{
	}

	/// Called when a passive is detached from the unit.
	public virtual void OnDestroy (BattleUnitController unit)
	{
	}

	/// Called when a battle started.
	public virtual void OnBattleStart (BattleUnitController unit)
	{
	}

	/// Called when a round started.
	public virtual void OnNewRound (BattleUnitController unit)
	{
		// Only positive values hurt; zero or negative is ignored.
		if (DamagePerRound > 0) {
			unit.Damage (DamagePerRound);
		}
	}

	/// Called when it's a unit's turn to move.
	public virtual void OnNewTurn (BattleUnitController unit)
	{
	}

	/// Called when the unit stopped a move.
	public virtual void OnEndTurn (BattleUnitController unit)
	{
	}

	/// Called when it's an enemy's turn to move.
	public virtual void OnNewEnemyTurn (PlayerController enemy, BattleUnitController unit)
	{
	}

	/// Called when an enemu stopped a move.
	public virtual void OnEndEnemyTurn (PlayerController enemy, BattleUnitController unit)
	{
	}

	/// Called when an unit started to move.
	public virtual void OnStartMoving ()
	{
	}

	/// Called when an unit finished to move.
	public virtual void OnEndMoving ()
	{
	}

	/// Called when an unit entered a new hex.
	public virtual void OnSetField (MovingUnitController unit, HexagonController hex)
	{
	}

	/// Called when an unit was hit.
	public virtual void OnHitted (BattleUnitController attacker, BattleUnitController target, int damage, DamageType damageType)
	{
	}

	/// Called when an unit hit.
	public virtual void OnHit (BattleUnitController attacker, BattleUnitController target, int damage, DamageType damageType)
	{
		// One-shot passives detach from the attacker after the first hit.
		if (_destroyOnHit) {
			attacker.RemovePassive (this);
		}
	}

	/// Called when a unit want to get a list of battle actions.
	public virtual bool OnBattleThink (BattleUIController ui, BattleUnitController unit)
	{
		return true;
	}

	/// Gets a passive priority.
	public virtual Priority GetPriority ()
	{
		return Priority.None;
	}

	/// Tells if this passive is a battle passive.
	public bool IsBattlePassive ()
	{
		// Spell and None sources count as battle passives; Artifact and Base do not.
		return _source.GetPriority () == Priority.None ||
			_source.GetPriority () == Priority.Spell;
	}

	/// Gets an income from the passive for the given player.
	public virtual int GetIncome (PlayerController player, ResourceType resource)
	{
		switch (resource) {
		case ResourceType.GOLD:
			return _goldIncome;
		case ResourceType.MANA:
			return _manaIncome;
		}
		// Any resource other than gold or mana yields no income.
		return 0;
	}

	/// Creates a new passive ability by name.
	public static PassiveAbility Create (string name, IPassiveSource source = null)
	{
		// An empty name means no passive and returns null without an XML lookup.
		if (name.Length == 0) {
			return null;
		}

		// The name goes straight into the XPath query, so a quote in it breaks the query.
		var node = XmlHelper.LoadXml ("spells/PassivesList", "Ability[@name='" + name + "']");
		if (node == null) {
			// A missing node is logged and gives no passive, as for an empty name.
			Debug.LogError ("Passive ability '" + name + "' not found.");
			return null;
		}
		
		var passive = Ability.Create (node) as PassiveAbility;
		// With no source given, the passive is its own source, so _source is never null after
		// Create.
		passive._source = source != null ? source : passive;
		
		return passive;
	}

	/// Helper function for creating a passive.
	protected virtual PassiveAbility AddPassive (BattleUnitController unit, string passiveName, IPassiveSource source = null, int duration = -1)
	{
		var passive = PassiveAbility.Create (passiveName, source);
		var buff = passive as BuffPassive;
		// The duration override is applied only to buffs with a positive duration, and only while
		// attaching.
		if (buff != null && duration > 0) {
			int rememberDuration = buff.GetDuration ();
			buff.SetDuration (duration);
			passive = unit.AddPassive (passive);
			// Restores the template's duration after AddPassive has taken the value it needs.
			buff.SetDuration (rememberDuration);
		} else {
			passive = unit.AddPassive (passive);
		}
		return passive;
	}

};

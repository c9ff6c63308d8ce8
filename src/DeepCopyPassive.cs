using System.Collections.Generic;
using UnityEngine;

/// A funcion wrapper class to create an unit passive ability.
public class DeepCopyPassive : PassiveAbility
{
	/// Creates an instance of this passive ability for attaching to an unit.
	public override PassiveAbility Instantiate ()
	{
		// Each attach gets a fresh object of the runtime type, so per-unit state like turn
		// counters is not shared.
		PassiveAbility instance = System.Activator.CreateInstance (GetType ()) as PassiveAbility;
		instance.Clone (this);
		return instance;
	}
}

/// A buff for a unit.
internal class BuffPassive : DeepCopyPassive
{
	/// Buff duration.
	private int _duration = -1;
	private int _turnsLeft = -1;
	private List<FX.Enchantment> _enchantments = new List<FX.Enchantment> ();

	/// Gets buff duration.
	public int GetDuration ()
	{
		return _duration;
	}

	/// Sets buff duration.
	public void SetDuration (int duration)
	{
		_duration = duration;
		// Counts half turns: both the unit's end turn and each enemy end turn decrement, so 3
		// rounds gives 6.
		_turnsLeft = 2 * duration;
	}

	/// Gets a number of hero moves left.
	public int GetDurationLeft ()
	{
		// Rounds up, e.g. 5 half turns left shows as 3 moves.
		return (_turnsLeft + 1) / 2;
	}

	/// Clones the given instance.
	public override void Clone (PassiveAbility passive)
	{
		base.Clone (passive);
		
		var srcBuff = passive as BuffPassive;
		// Assumes the source has the same runtime type, which Instantiate guarantees.
		this._duration = srcBuff._duration;
		this._turnsLeft = srcBuff._turnsLeft;
	}

	/// Refreshes passive properties.
	public override void Refresh ()
	{
		// Resets the counter from the duration on every OnCreate, which discards any copied
		// progress.
		SetDuration (_duration);
	}

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (System.Xml.XmlNode node)
	{
		switch (node.Name.ToLower ()) {
		case "durationrounds":
			_duration = XmlHelper.GetInt (node, _duration);
			break;
		default:
			base.LoadAttribute (node);
			break;
		}
	}

	/// Called when a round is over.
	private void DecreaseTurnsLeft (BattleUnitController unit)
	{
		// Never goes below zero; a negative count means permanent.
		if (_turnsLeft > 0) {
			--_turnsLeft;
		}
		// Removal happens only when the count reaches zero, so -1 never expires.
		if (_turnsLeft == 0) {
			unit.RemovePassive (this);
		}
	}

	/// Called when a move of a unit is done.
	public override void OnEndTurn (BattleUnitController unit)
	{
		base.OnEndTurn (unit);
		DecreaseTurnsLeft (unit);
	}
	
	/// Called when an enemy move of a unit is done.
	public override void OnEndEnemyTurn (PlayerController enemy, BattleUnitController unit)
	{
		base.OnEndEnemyTurn (enemy, unit);
		DecreaseTurnsLeft (unit);
	}

	/// Called when a passive is attached to a unit.
	public override void OnCreate (BattleUnitController unit)
	{
		base.OnCreate (unit);
		foreach (var effect in _effects) {
			if (effect.First == "enchantment") {
				// Only "enchantment" effects are spawned; other types are ignored here.
				_enchantments.Add (FX.Enchantment.Create (unit, effect.Second));
			}
		}
	}

	/// Called when a unit starts to move.
	public override void OnStartMoving ()
	{
		foreach (var ench in _enchantments) {
			ench.OnStartMoving ();
		}
	}
	
	/// Called when a unit ends to move.
	public override void OnEndMoving ()
	{
		foreach (var ench in _enchantments) {
			ench.OnEndMoving ();
		}
	}

	/// Called when a passive is detached from the unit.
	public override void OnDestroy (BattleUnitController unit)
	{
		base.OnDestroy (unit);
		foreach (var ench in _enchantments) {
			// Destroys the enchantments together with the buff so no visuals outlive it.
			ench.Destroy ();
		}
		_enchantments.Clear ();
	}
}

/// A battle buff ability.
internal class BattleBuff : DeepCopyPassive
{
	protected string _addPassive = string.Empty;

	/// Clones the given instance.
	public override void Clone (PassiveAbility passive)
	{
		base.Clone (passive);

		var srcBattleBuff = passive as BattleBuff;
		_addPassive = srcBattleBuff._addPassive;
	}

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (System.Xml.XmlNode node)
	{
		switch (node.Name.ToLower ()) {
		case "addpassive":
			_addPassive = node.InnerText;
			break;
		default:
			base.LoadAttribute (node);
			break;
		}
	}

	/// Called when a passive is attached to a unit.
	public override void OnCreate (BattleUnitController unit)
	{
		base.OnCreate (unit);
		// An empty name makes Create return null, which is then passed to the unit.
		AddPassive (unit, _addPassive);
	}
}

using System.Xml;
using UnityEngine;

/// A spell from spells/SpellsList. The base spell heals or enchants its target; subclasses change
/// the effect.
public class MagicAbility : Ability, IPassiveSource
{
	/// Circles of magic; Magic is the general circle every faction may learn.
	public enum Circle { Magic, Dark, Light };

	protected Circle _circle;
	protected int _level = 1;
	protected int _manaCost;
	protected string _spellType = string.Empty;
	protected SelectionFlag _target = SelectionFlag.EnemyUnit;
	protected string _effect = string.Empty;
	protected int _heal;
	protected PassiveAbility _passive;

	/// The player casting the spell now.
	protected PlayerController _caster;

	public int Level {
		get {
			return _level;
		}
	}

	public int ManaCost {
		get {
			return _manaCost;
		}
	}

	public Circle GetCircle ()
	{
		return _circle;
	}

	/// Passives given by a spell are battle passives.
	public PassiveAbility.Priority GetPriority ()
	{
		return PassiveAbility.Priority.Spell;
	}

	public override string GetLocalizedName ()
	{
		return Localization.Get ("$SPELLS_" + _name);
	}

	public string GetLocalizedInfo ()
	{
		return Localization.Get ("$SPELLS_" + _name + "_INFO");
	}

	public string GetSpellType ()
	{
		return Localization.Get ("$SPELLS_TYPE_" + _spellType);
	}

	/// Sets the caster for a spell cast without DoAction.
	public void SetContext (PlayerController caster)
	{
		_caster = caster;
	}

	/// Gets the unit chosen by a selection: the unit itself, the one standing on the hex, else the
	/// top corpse lying there.
	protected static BattleUnitController GetUnit (GameObject selection)
	{
		var unit = selection ? selection.GetComponent<BattleUnitController> () : null;
		var hex = GetHex (selection) as BattleHexagonController;
		if (unit || !hex) {
			return unit;
		}
		return hex.OccupiedBy ? hex.OccupiedBy as BattleUnitController : hex.GetTopCorpse ();
	}

	/// A spell with the DeadUnit flag takes only corpses, other spells only living units; the
	/// owner must fit the PlayerUnit/EnemyUnit flags.
	private bool Fits (GameObject selection, PlayerController caster)
	{
		var unit = GetUnit (selection);
		return unit && unit.IsDead () == _target.Contains (SelectionFlag.DeadUnit) &&
			_target.Contains (unit.GetOwner () == caster ? SelectionFlag.PlayerUnit : SelectionFlag.EnemyUnit);
	}

	public override bool FitsSelection (GameObject selection, GameUIController ui)
	{
		return Fits (selection, ui.CurrentPlayer ());
	}

	/// One cast a turn and enough mana; a target, when given, must fit the spell.
	public bool CanCast (PlayerController player, GameObject target)
	{
		return player.CanCastSpell (_manaCost) && (target == null || Fits (target, player));
	}

	/// Casts the spell at the selection for the current player, paying its mana.
	public override AbilityReturn DoAction (GameObject selection, GameUIController ui)
	{
		var player = ui.CurrentPlayer ();
		if (!CanCast (player, selection)) {
			return AbilityReturn.Failed;
		}
		player.CastSpell (_manaCost);
		SetContext (player);
		DoEffect (selection, ui);
		return AbilityReturn.CanDeselect;
	}

	/// Shows the spell's effect on the target, then runs done, or else the spell's own effect.
	public virtual void DoEffect (GameObject target, GameUIController ui, System.Action done = null)
	{
		var unit = GetUnit (target);
		if (_effect != string.Empty) {
			FX.Effect.Create (unit, _effect, "effect");
		}
		if (done != null) {
			done ();
		} else {
			Affect (unit);
		}
	}

	/// The spell's effect on its target unit: a heal growing with spell power, and a passive.
	protected virtual void Affect (BattleUnitController unit)
	{
		if (_heal > 0) {
			unit.Heal (_heal * _caster.GetSpellPower ());
		}
		if (_passive != null) {
			unit.AddPassive (_passive);
		}
	}

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (XmlNode node)
	{
		switch (node.Name) {
		case "circle":
			_circle = node.InnerText.ToEnum (true, _circle);
			break;
		case "level":
			_level = XmlHelper.GetInt (node, _level);
			break;
		case "manaCost":
			_manaCost = XmlHelper.GetInt (node);
			break;
		case "spellType":
			_spellType = node.InnerText;
			break;
		case "target":
			// A flag list such as "DeadUnit, PlayerUnit".
			_target = node.InnerText.ToEnum (true, _target);
			break;
		case "effect":
			_effect = node.InnerText;
			break;
		case "heal":
			_heal = XmlHelper.GetInt (node);
			break;
		case "passive":
			// The passive is defined in place, as in spells/PassivesList, and comes from this spell.
			_passive = Ability.Create (node) as PassiveAbility;
			_passive._source = this;
			break;
		default:
			base.LoadAttribute (node);
			break;
		}
	}
}

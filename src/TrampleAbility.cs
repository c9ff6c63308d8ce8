using UnityEngine;

/// Trample ability.
internal class TrampleAbility : PassiveAbility
{
	private int _damage = 2;

	/// Loads attributes from an xml node.
	protected override void LoadAttribute (System.Xml.XmlNode node)
	{
		switch (node.Name.ToLower ()) {
		case "damage":
			// Keeps 2 damage when the node is missing or invalid; other tags are ignored without
			// reaching the base loader.
			_damage = XmlHelper.GetInt (node, _damage);
			break;
		}
	}

	/// Called when an unit moves to the new field.
	public override void OnSetField (MovingUnitController unit, HexagonController hex)
	{
		if (hex == null) {
			return;
		}
		// Assumes an entered hex is occupied, which is normally the moving unit itself; only enemy
		// owners are damaged.
		var target = hex.OccupiedBy.GetComponent<BattleUnitController> ();
		if (target != null && target.GetOwner () != unit.GetOwner ()) {
			target.Damage (_damage);
		}
	}
}

/// Income ability for a town.
internal class TownIncome : PassiveAbility
{
	/// Gets an income from the passive for the given player.
	public override int GetIncome (PlayerController player, ResourceType resource)
	{
		// Base income is paid per owned town, e.g. 5 gold with 3 towns gives 15.
		return player.GetTownsCount () * base.GetIncome (player, resource);
	}
}

/// A bonus to mana production.
internal class ProductionBonus : PassiveAbility
{
	public int GetBonus()
	{
		return 1;
	}
}

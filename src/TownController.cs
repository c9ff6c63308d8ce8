/*
 * Models a player-owned town on the world map: its tier (Settlement up to Capitol), faction, one
 * timed construction, per-unit production counts, spells and daily income. Purchases pass the Can*
 * checks, take gold through PayItem, then either Produce a unit into the army on the town's hex or
 * StartConstruction. NewWorldRound counts the construction down and applies it at zero. Upgrade
 * raises the tier one step and applies that stage's named effects. Deserialize must run in order:
 * base data, faction and title, the unit list, status replayed through Upgrade, then spells and
 * production counts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using UnityEngine;

public class TownController : OwnedObjectController, IAnnotationParser {
	/// <summary>
	/// The integer values 0 to 3 are compared directly with spell Level and unit _level, so a tier
	/// unlocks everything at or below its number.
	/// </summary>
	public enum Status {
		Settlement = 0,
		Village,
		Town,
		Capitol,
	};

	public Status _status;
	protected Faction _faction;
	/// <summary>
	/// Mana income per day, raised by IncreaseMana upgrade effects.
	/// </summary>
	private int _spellPoints;

	//construction
	Town.Construction _construction;
	/// <summary>
	/// Days remaining; meaningful only while _construction is non-null, and left stale after
	/// finishing or cancelling.
	/// </summary>
	int _daysToConstruct;

	//visual
	Animator _animator;
	GameObject _model;


	protected string _title = string.Empty;
	/// <summary>
	/// Doubles as the daily gold income, raised by IncreasePopulation effects.
	/// </summary>
	private int _population = 100;
	private List<Town.Unit> _units = new List<Town.Unit>();
	private List<MagicAbility> _spells = new List<MagicAbility>();
	private List<BuffCityAbility> _buffs = new List<BuffCityAbility>();

	public TownController() {
	}

	public Status GetStatus() {
		return _status;
	}

	public Faction GetFaction() {
		return _faction;
	}

	public string GetName() {
		return _title;
	}

	public ReadOnlyCollection<Town.Unit> GetProducedUnits() {
		return _units.AsReadOnly();
	}

	public ReadOnlyCollection<MagicAbility> GetSpells() {
		return _spells.AsReadOnly();
	}

	public void AddBuff(BuffCityAbility buff) {
		_buffs.Add(buff);
	}

	public override float GetAltitude() {
		return 0.1f;
	}

	public override float AdditionalFlagHeight() {
		return 0.3f;
	}

	public void Awake() {
		_animator = GetComponent<Animator>();
	}

	public void OnEnable() {
		if (_construction != null) {
			_animator.SetTrigger("ShowConstruction");
		}
	}

	/// <summary>
	/// LearnSpells reads GetOwner, so it must follow base.SetOwner. Only a Settlement adopts the
	/// new owner's faction and rebuilds its units; higher tiers keep their faction until migrated.
	/// </summary>
	public override void SetOwner(PlayerController player) {
		var oldPlayer = GetOwner();

		player.AddTown(this);
		base.SetOwner(player);
		LearnSpells();

		if (_status == Status.Settlement) {
			_faction = player.GetFaction();
			UpdateUnitsList();
		}
			
		if (oldPlayer) {
			oldPlayer.OnChangeOwnership();
		}
	}

	public override int GetVisibleDistance() {
		return 6;
	}

	public override int GetDomainDistance() {
		return 8;
	}

	public bool IsUnderConstruction() {
		return _construction != null;
	}

	public Town.Construction GetConstruction() {
		return _construction;
	}

	/// <summary>
	/// Returns 0 when idle because _daysToConstruct is not reset after a construction ends.
	/// </summary>
	public int GetConstructionDaysLeft() {
		return _construction == null ? 0 : _daysToConstruct;
	}

	/// <summary>
	/// Decrements before testing, so a 3-day construction completes on the third round. Construct
	/// runs before FinishConstruction clears _construction.
	/// </summary>
	public void NewWorldRound() {
		if (_construction == null) {
			return;
		}

		if (--_daysToConstruct <= 0) {
			_construction.Construct(this);
			FinishConstruction();
		}
	}

	public int DayIncome(ResourceType type) {
		if (type == ResourceType.GOLD) {
			return _population;
		}

		if (type == ResourceType.MANA) {
			return _spellPoints;
		}

		return 0;
	}

	/// <summary>
	/// The garrison is whatever occupies the town's hex, taken through its ArmyController
	/// component.
	/// </summary>
	public ArmyController GetArmy() {
		return Hex.OccupiedBy ? Hex.OccupiedBy.GetComponent<ArmyController>() : null;
	}

	/// <summary>
	/// Counts only spells at or below the town's tier for which AddSpell returns true. News names
	/// the first such spell and counts the rest: 3 learned picks "$NEWS_LEARN_SPELLS" with count
	/// "2"; 1 learned picks "$NEWS_LEARN_SPELL" with count "0".
	/// </summary>
	private void LearnSpells() {
		var player = GetOwner();
		if (player == null) {
			return;
		}

		var learnCount = 0;
		string First = null;

		var status = (int)GetStatus();
		foreach (var spell in _spells) {
			if (status < spell.Level) {
				continue;
			}

			if (!player.AddSpell(spell)) {
				continue;
			}

			First = First ?? spell.GetLocalizedName();

			learnCount++;
		}

		if (learnCount > 0) {
			SimpleAnnotationParser annotations = new SimpleAnnotationParser("name", First);
			annotations.AddPair("count", (learnCount - 1).ToString());
			player.AddNews(Localization.Get("$NEWS_LEARN_SPELL" + (learnCount > 1 ? "S" : string.Empty),
			               annotations), player, null);
		}

	}

	public bool CanBuyItem(Town.Item item) {
		var player = GetOwner();
		return item._gold <= player.GetGold();
	}

	/// <summary>
	/// A unit with zero gold cost or zero remaining production is never buyable. For example, a
	/// Village (1) can produce level 1 units but not level 2.
	/// </summary>
	public bool CanProduce(Town.Unit unit) {
		if (unit._gold == 0) {
			return false;
		}

		if (unit._production == 0) {
			return false;
		}

		if (unit._level > (int)GetStatus()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// A full army still accepts a unit whose name it already holds; no army at all always has
	/// room.
	/// </summary>
	public bool HasPlaceInGarrison(Town.Unit unit) {
		var army = GetArmy();
		if (army && army.IsFull() && !army.HasUnit(unit._name)) {
			return false;
		}

		return true;
	}

	public bool CanBuy(Town.Unit unit) {
		return CanProduce(unit) && HasPlaceInGarrison(unit) && CanBuyItem(unit);
	}

	public bool CanConstruct(Town.Construction tc) {
		if (_construction != null) {
			return false;
		}

		return CanBuyItem(tc);
	}

	public bool CanUpgrade() {
		return _status.HasNext() && CanConstruct(GetNextStatus());
	}

	/// <summary>
	/// Only towns above Settlement can migrate, because a Settlement takes its owner's faction
	/// directly in SetOwner.
	/// </summary>
	public bool IsMigrationPossible() {
		return _status > Status.Settlement && !(_faction.Get() == GetOwner().GetFaction().Get());
	}

	public bool CanMigrate() {
		return IsMigrationPossible() && CanConstruct(TownStatsProvider.GetMigrationStatus());
	}

	public void PayItem(Town.Item item) {
		var player = GetOwner();

		player.AddGold(-item._gold);
	}

	public bool BuyUnit(Town.Unit unit) {
		if (!CanBuy(unit)) {
			return false;
		}

		PayItem(unit);
		Produce(unit);
		EventController.OnUnitProduced(this, unit);
		return true;
	}

	/// <summary>
	/// A positive daysToConstruct is used when restoring a save; 0 falls back to the construction's
	/// full duration.
	/// </summary>
	private void StartConstruction(Town.Construction status, int daysToConstruct = 0) {
		_daysToConstruct = daysToConstruct > 0 ? daysToConstruct : status.GetDuration(this);
		_construction = status;

		_animator.SetTrigger("ShowConstruction");
		AudioManager.Play(AudioSound.Construction, gameObject);
	}

	private void FinishConstruction() {
		_construction = null;
		_animator.SetTrigger("HideConstruction");
		AudioManager.Play(AudioSound.ConstructionFinish, gameObject);
	}

	/// <summary>
	/// Refunds in proportion to days left. For example, cost 300, duration 4 and 1 day left gives
	/// 0.25, so 75 gold; the int cast truncates.
	/// </summary>
	public bool CancelConstruction() {
		if (_construction == null) {
			return false;
		}

		var player = GetOwner();

		float refundShare = (float)_daysToConstruct / _construction.GetDuration(this);
		player.AddGold((int)(_construction._gold * refundShare));

		_construction = null;
		_animator.SetTrigger("HideConstruction");
		AudioManager.Play(AudioSound.ConstructionAbort, gameObject);


		return true;
	}

	/// <summary>
	/// Returns null once the tier has no successor, i.e. at Capitol.
	/// </summary>
	public Town.Construction GetNextStatus() {
		if (!_status.HasNext())
			return null;
		
		return TownStatsProvider.GetStatus((int)_status.Next());
	}

	private bool BuyConstruction(Town.Construction construction) {
		if (CanConstruct(construction)) {
			PayItem(construction);
			StartConstruction(construction);

			return true;
		}

		return false;
	}

	/// <summary>
	/// The result of BuyConstruction is ignored because CanUpgrade has already checked CanConstruct
	/// on the same construction.
	/// </summary>
	public bool BuyUpgrade() {
		if (!CanUpgrade()) {
			return false;
		}

		BuyConstruction(GetNextStatus());
		return true;
	}

	public bool BuyMigrate() {
		if (!CanMigrate()) {
			return false;
		}

		return BuyConstruction(TownStatsProvider.GetMigrationStatus());
	}

	public bool Buy(Town.Item item) {
		var construction = item as Town.Construction;
		if (construction != null) {
			return BuyConstruction(construction);
		}

		var unit = item as Town.Unit;
		if (unit != null) {
			return BuyUnit(unit);
		}

		return false;
	}

	/// <summary>
	/// GetNextStatus is read before _status advances, so the effects applied are those of the stage
	/// being entered. Effect names must match exactly, and unknown names are ignored.
	/// </summary>
	public void Upgrade() {
		if (!_status.HasNext()) {
			return;
		}

		var status = GetNextStatus();
		_status = (Status)_status.Next();

		status._upgradeEffects.ForEach(delegate(Town.Construction.OnUpgradeEffect o) {
			if (o._name == "LearnSpells") {
				LearnSpells();
			} else if (o._name == "IncreaseProduction") {
				foreach (var unit in _units) {
					unit.IncreaseProduction(o._value);
				}
			} else if (o._name == "IncreasePopulation") {
				_population += o._value;
			} else if (o._name == "IncreaseMana") {
				_spellPoints += o._value;
			}
		});

		UpdateModel();
	}

	/// <summary>
	/// Starts at stage 1 because Upgrade never applies stage 0's effects.
	/// </summary>
	private void UpdateUnitsList() {
		_units.Clear();
		LoadProductedUnits();
		// The built stages' IncreaseProduction reaches the new units too, as on load.
		for (int status = 1; status <= (int)_status; status++) {
			foreach (var o in TownStatsProvider.GetStatus(status)._upgradeEffects) {
				if (o._name == "IncreaseProduction") {
					foreach (var unit in _units) {
						unit.IncreaseProduction(o._value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Changes faction and units only; the tier is kept.
	/// </summary>
	public void Migrate() {
		_faction = GetOwner()._faction;
		UpdateUnitsList();
		UpdateModel();
	}

	/// <summary>
	/// Every Settlement shares one model, while other tiers use the faction name plus "TownModel".
	/// The prefab is recreated only when that name changes.
	/// </summary>
	protected void UpdateModel() {
		string name = "settlementModel";
		if (_status != Status.Settlement) {
			name = _faction.GetName() + "TownModel";
		}

		if (_model == null || _model.name != name) {
			if (_model) {
				Destroy(_model);
			}

			_model = UnityHelper.CreatePrefab("worldMap/towns/" + name, transform, name);
		}
	}

	public string GetFortificationType() {
		if (_status > Status.Village) {
			return "stone";
		}

		if (_status == Status.Village) {
			return "palisade";
		}

		return "barricade";
	}

	/// <summary>
	/// A new army is created on the town's hex, turned to face the town's left, and matched to the
	/// town's active state. The produced-army event gets the army only when it was newly created,
	/// and null otherwise.
	/// </summary>
	private void CreateUnit(UnitStats unit) {
		var army = GetArmy();
		var needCreateArmy = army == null;

		if (needCreateArmy) {
			army = ArmyController.CreateNew(new List<UnitStats>(), Hex, GetOwner());
			army.AddUnit(unit);

			army.TurnToDirection(-gameObject.transform.right);
			army.gameObject.SetActive(gameObject.activeSelf);
		} else {
			army.AddUnit(unit);
		}

		army.UpdateModel();
		
		WorldUIController.EventOnArmyProduced(needCreateArmy ? army : null);
	}

	/// <summary>
	/// Each purchase uses up one point of this unit's remaining production.
	/// </summary>
	private void Produce(Town.Unit unit) {
		CreateUnit(UnitStats.Create(_faction.GetName(), unit._name, 1));
		unit._production--;
	}

	/// <summary>
	/// Restores the hero's lives, moves and mana before placing it in the garrison.
	/// </summary>
	public void RessurectHero(HeroStats hero) {
		hero.Heal(hero.GetMaxLives());
		hero.RefreshMoves();
		hero.RefreshMana();

		CreateUnit(hero);
	}

	public void RestoreProduction() {
		foreach (var unit in _units) {
			unit._production = unit._productionMax;
		}
	}

	/// <summary>
	/// Level 0 units are never added to a town's production list.
	/// </summary>
	private void LoadProductedUnits() {
		List<string> list = UnitStatsProvider.GetUnitNamesList(_faction, 0);

		foreach (var name in list) {
			UnitStats unit = UnitStatsProvider.GetUnit(_faction, name);

			if (unit.Level == 0) {
				continue;
			}

			var item = new Town.Unit(unit);
			_units.Add(item);
		}
	}

	private Town.Unit FindUnit(string name) {
		foreach (var unit in _units) {
			if (unit._name == name) {
				return unit;
			}
		}

		return null;
	}

	public string ParseAnnotation(string annotation) {
		if (annotation == "townName") {
			return GetName();
		}

		if (annotation == "ownerFaction") {
			return GetOwner().GetFaction().GetTitle();
		}

		if (annotation == "nextStatus") {
			var next = GetNextStatus();
			if (next != null) {
				return next.GetTitle();
			}
		}

		return annotation;
	}

	/// <summary>
	/// Writes only units whose count differs from its maximum, using the unit name as the element
	/// name. Loading starts from a freshly built list and overrides just these entries.
	/// </summary>
	private void SerializeUnits(XmlWriter writer) {
		writer.WriteStartElement("production");

		foreach (var unit in _units) {
			if (unit._production == unit._productionMax) {
				continue;
			}

			writer.WriteElementString(unit._name, unit._production.ToString());
		}

		writer.WriteEndElement();
	}

	/// <summary>
	/// The element is omitted when there are no spells; DeserializeSpells clears the list in that
	/// case too.
	/// </summary>
	private void SerializeSpells(XmlWriter writer) {
		if (_spells.Count == 0)
			return;
		
		writer.WriteStartElement("spells");
		foreach (var spell in _spells) {
			writer.WriteElementString("spell", spell.Name);
		}
		
		writer.WriteEndElement();
	}

	protected void SerializeBase(XmlWriter writer) {
		base.Serialize(writer);
		writer.WriteAttributeString("title", _title);
		writer.WriteAttributeString("status", ((int)_status).ToString());
	}

	public override void Serialize(XmlWriter writer) {
		writer.WriteStartElement("town");
		SerializeBase(writer);

		string faction = _faction.GetName();
		writer.WriteAttributeString("faction", faction);

		if (_construction != null) {
			writer.WriteStartElement("construction");
			writer.WriteAttributeString("name", _construction._name);
			writer.WriteAttributeString("daysLeft", _daysToConstruct.ToString());
			writer.WriteEndElement();
		}

		SerializeSpells(writer);
		SerializeUnits(writer);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Replays Upgrade from the current tier up to the saved one, so production, population and
	/// mana effects accumulate as they would in play.
	/// </summary>
	protected void DeserializeStatus(XmlNode node) {
		int status = XmlHelper.GetAttrInt(node, "status", 0);
		while (_status != (Status)status) {
			Upgrade();
		}

		XmlNode constructionNode = node.SelectSingleNode(".//construction");
		if (constructionNode != null) {
			string constructionName = XmlHelper.GetAttr(constructionNode, "name", null);
			int daysLeft = XmlHelper.GetAttrInt(constructionNode, "daysLeft", 0);
			StartConstruction(TownStatsProvider.GetConstruction(constructionName), daysLeft);
		}

		UpdateModel();
	}

	private void DeserializeUnits(XmlNode node) {
		if (node == null) {
			return;
		}

		foreach (XmlNode child in node) {
			var unit = FindUnit(child.Name);
			unit._production = int.Parse(child.InnerText);
		}
	}

	private void DeserializeSpells(XmlNode node) {
		_spells.Clear();
		if (node == null) {
			return;
		}

		foreach (XmlNode child in node) {
			_spells.Add(ConfigStatsProvider.GetSpell(child.InnerText));
		}
	}

	protected void DeserializeBase(XmlNode node, MapController map) {
		base.Deserialize(node, map);
	}

	/// <summary>
	/// LoadProductedUnits must run before DeserializeStatus so that IncreaseProduction effects
	/// replayed by Upgrade reach the units. Saved production counts are applied afterwards.
	/// </summary>
	public override void Deserialize(XmlNode node, MapController map) {
		DeserializeBase(node, map);

		_faction = new Faction(XmlHelper.GetAttr(node, "faction", null));
		_title = XmlHelper.GetAttr(node, "title", null);

		LoadProductedUnits();

		DeserializeStatus(node);
		DeserializeSpells(node.SelectSingleNode(".//spells"));
		DeserializeUnits(node.SelectSingleNode(".//production"));
	}
}

/*
 * Lets an army with a hero explore a ruin by fighting a garrison, then pays out gold and a stored
 * artifact. The garrison is kept as index-aligned slots of faction and type names. Explore turns
 * these slots into a fresh GarrisonArmy owned by the independents, and UpdateGarrison writes back
 * which slots were emptied. Saving and loading always carry the artifact, but carry the garrison
 * only while the ruin is unexplored, with a "none" placeholder for each empty slot so that
 * positions survive.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class RuinsController : ExplorablePlaceController
{
    private string _artifact = String.Empty;

    private int _gold = 500;

    /// <summary>
    /// Slot i matches unit index i of the GarrisonArmy. A null slot is a unit already removed, and
    /// it stays null through save, load and the next battle.
    /// </summary>
    List<Tuple<string, string>> _garrisonUnits = new List<Tuple<string, string>>();

    public override string GetMainText() {
        return Localization.Get("$PLACE_RUINS");
    }

    public override string GetInfoText() {
        return Localization.Get("$PLACE_RUINS_INFO");
    }

    public override bool OnVisit(OwnedObjectController visitor) {
        ArmyController army = visitor as ArmyController;
        // The visitor is used as an army here. Without a hero the owner gets a news entry and
        // false is returned, so the base visit never runs.
        if (!army.HasHero()) {
            PlayerController player = army.GetOwner();
            army.GetOwner().AddNews(Localization.Get("$NEWS_RUINS_UNABLE_WITHOUT_HERO"), player);
            return false;
        }
        return base.OnVisit(visitor);
    }

    public override void Explore(OwnedObjectController visitor) {
        ArmyController invader = visitor as ArmyController;

        GameController game = GameController.GetInstance();
        ArmyController garrison = GetGarrison(game.GetIndependents());
        WorldUIController world = game._worldUI;
        world.WantToBattle(invader, garrison, null);
    }

    public override void GetReward(Reward reward) {
        base.GetReward(reward);
        reward.AddGold(_gold);
        reward.AddArtifact(ConfigStatsProvider.GetArtifact(_artifact));
        // Cleared after granting, so a later reward no longer looks up this artifact.
        _artifact = String.Empty;
    }

	private ArmyController GetGarrison(PlayerController independents) {
        List<UnitStats> garrison = new List<UnitStats>();
        foreach (Tuple<string, string> unit in _garrisonUnits) {
            // Empty slots pass through as null so that the built army keeps each unit at its
            // original position.
            garrison.Add(unit != null ? UnitStats.Create(unit.First, unit.Second, 1) : null);
        }
		return GarrisonArmy.Create(garrison, this, independents);
	}

    /// <summary>
    /// Only clears slots and never refills them; for example, slots [A, B, C] with unit 1 gone
    /// become [A, null, C].
    /// </summary>
    public void UpdateGarrison(GarrisonArmy army) {
        for (int i = 0; i < _garrisonUnits.Count; i++) {
            if (army.GetUnit(i) == null) {
                _garrisonUnits[i] = null;
            }
        }
    }

    protected override void SerializeBase(XmlWriter writer) {
        base.SerializeBase(writer);
        writer.WriteElementString("artifact", _artifact);
        if (!_explored) {
            SerializeGarrison(writer);
        }
    }

	private void SerializeGarrison(XmlWriter writer) {
        writer.WriteStartElement("garrison");
        foreach (Tuple<string, string> unit in _garrisonUnits) {
            if (unit == null) {
                writer.WriteElementString("none", String.Empty);
            }
            else {
                writer.WriteStartElement("unit");
                writer.WriteAttributeString("faction", unit.First);
                writer.WriteAttributeString("type", unit.Second);
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
    }

    public override void Deserialize(XmlNode node, MapController map) {
        base.Deserialize(node, map);
        _artifact = node.SelectSingleNode("artifact").InnerText;
        if (!_explored) {
            DeserializeGarrison(node.SelectSingleNode("garrison"));
        }
    }

    /// <summary>
    /// Appends to the current list. With no garrison element, a default six-unit line-up is used.
    /// Otherwise every child not named "none" is read as a unit, and each "none" becomes a null
    /// slot.
    /// </summary>
    public void DeserializeGarrison(XmlNode node) {
        if (node == null) {
            _garrisonUnits.Add(new Tuple<string, string>("neutral", "SkeletonWarrior"));
            _garrisonUnits.Add(new Tuple<string, string>("undead", "SkeletonArcher"));
            _garrisonUnits.Add(new Tuple<string, string>("undead", "Necromancer"));
            _garrisonUnits.Add(new Tuple<string, string>("undead", "Necromancer"));
            _garrisonUnits.Add(new Tuple<string, string>("undead", "SkeletonArcher"));
            _garrisonUnits.Add(new Tuple<string, string>("neutral", "SkeletonWarrior"));
        }
        else {
            foreach (XmlNode childNode in node) {
                if (childNode.Name != "none") {
                    string faction = XmlHelper.GetAttr(childNode, "faction");
                    string type = XmlHelper.GetAttr(childNode, "type");
                    _garrisonUnits.Add(new Tuple<string, string>(faction, type));
                }
                else {
                    _garrisonUnits.Add(null);
                }
            }
        }
    }
}

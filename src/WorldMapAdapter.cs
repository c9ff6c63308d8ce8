/*
 * WorldMapAdapter resolves the placeholders in a scenario XML tree in place before the map is
 * built. Adapt must be called first, because it refills the static pools of town names, unused
 * heroes per faction and artifacts, and the helpers read those pools. Players are processed first,
 * resolving random factions, units, heroes, town titles and spells, and start bonuses. After that
 * come artifacts in places and spells and artifacts in resources. Town names and artifacts are
 * removed from their pools as they are drawn, and heroes are removed once an army uses them, so
 * repeats within one map are limited until a pool runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class WorldMapAdapter 
{
  private static Dictionary<int, List<string>> _townNames = new Dictionary<int, List<string>>();
  private static Dictionary<int, List<string>> _unusedHeroes = new Dictionary<int, List<string>>();
  private static List<string> _artifacts = new List<string>();

  private static string GetRandomUnit(Faction faction, int level = 0)
  {
    List<string> unitsName = UnitStatsProvider.GetUnitNamesList(faction, level);
    int index = UnityEngine.Random.Range(0, unitsName.Count);
    return unitsName[index];
  }

  private static string GetRandomHero(Faction faction)
  {
    // The pick is not removed here. AdaptArmy removes whatever hero type each unit ends up with.
    List<string> heroesName = _unusedHeroes[(int)faction.Get()];
    if (heroesName.Count > 0)
    {
      int index = UnityEngine.Random.Range(0, heroesName.Count);
      return heroesName[index];
    }
    else
    {
      // Once a faction's unused heroes run out, the full list is used, so heroes can repeat.
      heroesName = UnitStatsProvider.GetHeroNamesList(faction);
      return heroesName[UnityEngine.Random.Range(0, heroesName.Count)];
    }
  }

  private static void AdaptArmy(XmlNode armyNode, Faction playerFaction)
  {
    // One random faction is chosen per army, so every "random" unit in that army shares it.
    string randomFaction = Faction.GetRandomFaction();
    foreach (XmlNode unitNode in armyNode)
    {
      string unitFaction = XmlHelper.GetAttr(unitNode, "faction");
      if (unitFaction == "random")
      {
        XmlHelper.SetAttr(unitNode, "faction", randomFaction);
      }
      else if (unitFaction == "byPlayer")
      {
        XmlHelper.SetAttr(unitNode, "faction", playerFaction.GetName());
      }

      Faction faction = new Faction(XmlHelper.GetAttr(unitNode, "faction"));
      string unitType = XmlHelper.GetAttr(unitNode, "type");
      // Units without a type keep their resolved faction but are otherwise skipped.
      if (unitType == null)
        continue;

      if (unitType == "randomHero")
      {
        XmlHelper.SetAttr(unitNode, "type", GetRandomHero(faction));
      }
      else if (unitType == "random")
      {
        XmlHelper.SetAttr(unitNode, "type", GetRandomUnit(faction));
      }
      else if (unitType == "randomLevel1")
      {
        XmlHelper.SetAttr(unitNode, "type", GetRandomUnit(faction, 1));
      }
      else if (unitType == "randomLevel2")
      {
        XmlHelper.SetAttr(unitNode, "type", GetRandomUnit(faction, 2));
      }
      else if (unitType == "randomLevel3")
      {
        XmlHelper.SetAttr(unitNode, "type", GetRandomUnit(faction, 3));
      }

      unitType = XmlHelper.GetAttr(unitNode, "type");
      List<string> heroesName = _unusedHeroes[(int)faction.Get()];
      // Removing the final type keeps later "randomHero" picks from duplicating a hero already
      // placed. For ordinary unit names, Remove finds nothing and has no effect.
      heroesName.Remove(unitType);
    }
  }

  private static List<string> GetRandomTownSpells(Faction faction)
  {
    List<string> spells = new List<string>();
    // A town draws 3 spells of level 1, 2 of level 2 and 2 of level 3, which makes 7 in total.
    int[] spellCounts = new int[] { 3, 2, 2 };
    for (int i = 1; i < 4; ++i)
    {
      List<MagicAbility> spellList = ConfigStatsProvider.GetSpellList(faction.GetSpellCircle(), i);
      for (int j = 0; j < spellCounts[i - 1]; ++j)
      {
        int spellIndex = UnityEngine.Random.Range(0, spellList.Count);
        spells.Add(spellList[spellIndex].Name);
        // Removing each pick keeps the same spell from being chosen twice within one level.
        spellList.RemoveAt(spellIndex);
      }
    }

    return spells;
  }

  private static void AdaptTown(XmlNode townNode, Faction playerFaction)
  {
    string name = XmlHelper.GetAttr(townNode, "name");
    string faction = XmlHelper.GetAttr(townNode, "faction");
    if (faction == "byPlayer")
    {
      // A neutral player has no faction of its own, so its "byPlayer" towns get a random faction.
      string randomFaction = (playerFaction.Get() == Faction.Enum.NEUTRAL) ? Faction.GetRandomFaction() : playerFaction.GetName();
      XmlHelper.SetAttr(townNode, "faction", randomFaction);
    }
    else if (faction == "random")
    {
      string randomFaction = Faction.GetRandomFaction();
      XmlHelper.SetAttr(townNode, "faction", randomFaction);
    }

    faction = XmlHelper.GetAttr(townNode, "faction");
    if (name == "editorTownPrefab")
    {
      XmlHelper.SetAttr(townNode, "name", "townPrefab");
    }

    XmlNode spellsNode = townNode.SelectSingleNode("spells");
    // Spells are generated only when the scenario lists none, and the new elements use the
    // document root's namespace.
    if (!spellsNode.HasChildNodes)
    {
      Faction factionEnum = new Faction(faction);
      List<string> spells = GetRandomTownSpells(factionEnum);

      // Create spell nodes and adding to spells node
      XmlDocument doc = spellsNode.OwnerDocument;
      string uri = doc.DocumentElement.NamespaceURI;
      foreach (string spellName in spells)
      {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, "spell", uri);
        node.InnerText = spellName;
        spellsNode.AppendChild(node);
      }
    }

    string title = XmlHelper.GetAttr(townNode, "title");
    if (title == string.Empty)
    {
      Faction factionEnum = new Faction(faction);
      List<string> names = _townNames[(int)factionEnum.Get()];
      if (names.Count == 0)
      {
        // When a faction's name pool is exhausted, later towns are all titled "Unknown town".
        title = "Unknown town";
      }
      else
      {
        int nameIndex = UnityEngine.Random.Range(0, names.Count);
        title = names[nameIndex];
        // Each drawn name is removed, so no two towns share a title until the pool runs out.
        names.RemoveAt(nameIndex);
      }

      XmlHelper.SetAttr(townNode, "title", title);
    }
  }

  private static string GetRandomSpell(int level)
  {
    List<MagicAbility> spellList = ConfigStatsProvider.GetSpellList(MagicAbility.Circle.Magic, level);
    int spellIndex = UnityEngine.Random.Range(0, spellList.Count);
    return spellList[spellIndex].Name;
  }

  private static void AdaptSpell(XmlNode node)
  {
    // Integer Range(1, 4) returns 1, 2 or 3, and only 3 maps to level 2. A spell is therefore
    // level 2 with a one-in-three chance and level 1 otherwise.
    int spellLevel = UnityEngine.Random.Range(1, 4) > 2 ? 2 : 1;
    string spellName = GetRandomSpell(spellLevel);
    node.InnerText = spellName;
  }

  private static string GetRandomArtifact()
  {
    // This returns an empty string when the pool is empty.
    return (_artifacts.Count > 0) ? _artifacts[UnityEngine.Random.Range(0, _artifacts.Count)] : string.Empty;
  }

  private static void AdaptArtifact(XmlNode node)
  {
    // With an empty pool, the node keeps its scenario text.
    if (_artifacts.Count == 0)
      return;

    string artifactName = GetRandomArtifact();
    node.InnerText = artifactName;
    // Removing the name makes each artifact appear at most once across places and resources.
    _artifacts.Remove(artifactName);
  }

  private static void AdaptResource(XmlNode node)
  {
    foreach (XmlNode child in node)
    {
      // Range(0, 10) yields 0..9, and only 0 or 1 pass, so each resource artifact is re-rolled
      // with a 20% chance. Spells are always re-rolled.
      if ((child.Name == "artifact") && (UnityEngine.Random.Range(0, 10) < 2))
      {
        AdaptArtifact(child);
      }
      else if (child.Name == "spell")
      {
        AdaptSpell(child);
      }
    }
  }

  private static void AdaptPlace(XmlNode node)
  {
    foreach (XmlNode child in node)
    {
      if (child.Name == ("artifact"))
      {
        AdaptArtifact(child);
      }
    }
  }

  private static void AdaptBonus(XmlNode bonusNode)
  {
    // Only the bonus's first child is examined. Gold is fixed at 300, and spells and artifacts are
    // drawn at random.
    XmlNode rewardNode = bonusNode.FirstChild;
    if (rewardNode.Name == "gold")
    {
      rewardNode.InnerText = "300";
    }
    else if (rewardNode.Name == "spell")
    {
      int spellLevel = UnityEngine.Random.Range(1, 4) > 2 ? 2 : 1;
      string spellName = GetRandomSpell(spellLevel);
      rewardNode.InnerText = spellName;
    }
    else if (rewardNode.Name == "artifact")
    {
      // The artifact is drawn without being removed from the pool.
      string artifact = GetRandomArtifact();
      rewardNode.InnerText = artifact;
    }
  }

  private static void ResetTownNames()
  {
    _townNames.Clear();
    // Only these four factions get name pools, and the dictionary is keyed by enum value.
    _townNames[(int)Faction.Enum.UNDEAD] = Faction.GetTownNames(Faction.Enum.UNDEAD);
    _townNames[(int)Faction.Enum.ELVES]  = Faction.GetTownNames(Faction.Enum.ELVES);
    _townNames[(int)Faction.Enum.ORCS]   = Faction.GetTownNames(Faction.Enum.ORCS);
    _townNames[(int)Faction.Enum.DWARFS] = Faction.GetTownNames(Faction.Enum.DWARFS);
  }

  private static void ResetHeroes()
  {
    _unusedHeroes.Clear();
    _unusedHeroes[(int)Faction.Enum.UNDEAD] = UnitStatsProvider.GetHeroNamesList(new Faction(Faction.Enum.UNDEAD));
    _unusedHeroes[(int)Faction.Enum.ELVES] = UnitStatsProvider.GetHeroNamesList(new Faction(Faction.Enum.ELVES));
    _unusedHeroes[(int)Faction.Enum.ORCS] = UnitStatsProvider.GetHeroNamesList(new Faction(Faction.Enum.ORCS));
    _unusedHeroes[(int)Faction.Enum.DWARFS] = UnitStatsProvider.GetHeroNamesList(new Faction(Faction.Enum.DWARFS));
  }

  // Fill empty attributes by random values
  public static void Adapt(XmlNode rootNode)
  {
    ResetTownNames();
    ResetHeroes();
    // The pool is refilled with the full artifact list on every Adapt.
    _artifacts.Clear();
    _artifacts = ConfigStatsProvider.GetArtifactsList();

    XmlNode playersNode = rootNode.SelectSingleNode("players");
    foreach (XmlNode playerNode in playersNode)
    {
      // A missing faction attribute is treated as "random".
      string faction = XmlHelper.GetAttr(playerNode, "faction", "random");
      if (faction == "random")
      {
        faction = Faction.GetRandomFaction();
        XmlHelper.SetAttr(playerNode, "faction", faction);
      }

      Faction factionEnum = new Faction(faction);
      foreach (XmlNode childNode in playerNode)
      {
        if (childNode.Name == "army")
        {
          AdaptArmy(childNode, factionEnum);
        }

        if (childNode.Name == "town")
        {
          AdaptTown(childNode, factionEnum);
        }

        if (childNode.Name == "startBonus")
        {
          AdaptBonus(childNode);
        }
      }
    }

    // Places and resources are adapted after all players, so player data is resolved before the
    // artifact pool is used here.
    XmlNode mapNode = rootNode.SelectSingleNode("map");
    XmlNode places = mapNode.SelectSingleNode("places");
    foreach (XmlNode childNode in places)
    {
      AdaptPlace(childNode); 
    }

    XmlNode resources = mapNode.SelectSingleNode("resources");
    foreach (XmlNode childNode in resources)
    {
      AdaptResource(childNode);  
    }
  }
}

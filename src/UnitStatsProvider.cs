using System.Collections.Generic;
using System.Xml;

public class UnitStatsProvider {
    // ---- Units and heroes, by faction name ----
    private static Dictionary<string, List<UnitStats>> _units = new Dictionary<string, List<UnitStats>>();

    /// <summary>
    /// Vytvoří šablony jednotek a hrdinů frakce z dokumentu a nahradí ty dřívější.
    /// </summary>
    public static void LoadUnitsFromDoc(Faction faction, XmlDocument doc) {
        List<UnitStats> units = new List<UnitStats>();
        foreach (XmlNode node in doc.SelectNodes("/units/unit|/units/hero")) {
            units.Add(node.Name == "hero" ? new HeroStats(faction, node) : new UnitStats(faction, node));
        }
        _units[faction.GetName()] = units;
    }

    /// <summary>
    /// Šablony frakce; poprvé se načtou z units/&lt;frakce&gt;/configs (frakce bez souboru nemá žádné).
    /// </summary>
    private static List<UnitStats> GetUnits(Faction faction) {
        if (!_units.ContainsKey(faction.GetName())) {
            _units[faction.GetName()] = new List<UnitStats>();
            XmlNode unitsXml = XmlHelper.LoadXml("units/" + faction.GetName() + "/configs", string.Empty);
            if (unitsXml != null) {
                LoadUnitsFromDoc(faction, unitsXml.OwnerDocument);
            }
        }
        return _units[faction.GetName()];
    }

    /// <summary>
    /// Vrátí jména jednotek frakce dané úrovně (0 = všech), v pořadí souboru.
    /// </summary>
    public static List<string> GetUnitNamesList(Faction faction, int level) {
        List<string> list = new List<string>();
        foreach (UnitStats unit in GetUnits(faction)) {
            if (unit.GetUnitType() == UnitStats.Type.UNIT && (level == 0 || unit.Level == level)) {
                list.Add(unit.Name);
            }
        }
        return list;
    }

    /// <summary>
    /// Vrátí jména hrdinů frakce.
    /// </summary>
    public static List<string> GetHeroNamesList(Faction faction) {
        List<string> list = new List<string>();
        foreach (UnitStats unit in GetUnits(faction)) {
            if (unit.GetUnitType() == UnitStats.Type.HERO) {
                list.Add(unit.Name);
            }
        }
        return list;
    }

    /// <summary>
    /// Vrátí kopii šablony jednotky nebo hrdiny, null pro neznámé jméno.
    /// </summary>
    public static UnitStats GetUnit(Faction faction, string name) {
        UnitStats unitModel = GetUnits(faction).Find(item => item.Name == name);
        return unitModel != null ? unitModel.Clone() : null;
    }

    public static UnitStats GetUnit(string faction, string type) {
        // Placeholders of the map editor (random faction or type); WorldMapAdapter replaces them when a game starts.
        if (faction == "random" || faction == "byPlayer" || type.StartsWith("random")) {
            return new EditorUnitStats(faction, type);
        }
        return GetUnit(new Faction(faction), type);
    }
}

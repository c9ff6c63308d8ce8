using System.Collections.Generic;
using System.Xml;

public class UnitStatsProvider {
    // ---- Units and heroes, by faction name ----
    private static Dictionary<string, List<UnitStats>> _units = new Dictionary<string, List<UnitStats>>();

    /// <summary>
    /// Builds the faction's unit and hero templates from the document, replacing the earlier ones.
    /// </summary>
    public static void LoadUnitsFromDoc(Faction faction, XmlDocument doc) {
        List<UnitStats> units = new List<UnitStats>();
        foreach (XmlNode node in doc.SelectNodes("/units/unit|/units/hero")) {
            units.Add(node.Name == "hero" ? new HeroStats(faction, node) : new UnitStats(faction, node));
        }
        _units[faction.GetName()] = units;
    }

    /// <summary>
    /// The faction's templates; loaded from units/&lt;faction&gt;/configs the first time (a faction without the file has none).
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
    /// Returns the names of the faction's units of the given level (0 = all), in file order.
    /// </summary>
    public static List<string> GetUnitNamesList(Faction faction, int level) {
        List<string> names = new List<string>();
        foreach (UnitStats unit in GetUnits(faction)) {
            if (unit.GetUnitType() == UnitStats.Type.UNIT && (level == 0 || unit.Level == level)) {
                names.Add(unit.Name);
            }
        }
        return names;
    }

    /// <summary>
    /// Returns the names of the faction's heroes.
    /// </summary>
    public static List<string> GetHeroNamesList(Faction faction) {
        List<string> names = new List<string>();
        foreach (UnitStats unit in GetUnits(faction)) {
            if (unit.GetUnitType() == UnitStats.Type.HERO) {
                names.Add(unit.Name);
            }
        }
        return names;
    }

    /// <summary>
    /// Returns a copy of the unit or hero template, null for an unknown name.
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

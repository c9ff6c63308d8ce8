using System.Collections.Generic;
using System.Xml;

public class TownStatsProvider {
    // ---- Town stages (index = TownController.Status) and migration ----
    private static List<Town.Construction> _statuses;
    private static Town.Construction _migration;

    /// <summary>
    /// Loads the town stages and the migration from the file.
    /// </summary>
    private static void LoadStatuses() {
        _statuses = new List<Town.Construction>();
        XmlNode xmls = XmlHelper.LoadXml("units/towns", string.Empty);
        foreach (XmlNode xml in xmls) {
            if (xml.Name == "migration") {
                _migration = Town.Construction.Create<Town.Migration>(xml);
            } else {
                _statuses.Add(Town.Construction.Create<Town.Upgrade>(xml));
            }
        }
    }

    /// <summary>
    /// Returns the town stage (its construction) by index.
    /// </summary>
    public static Town.Construction GetStatus(int status) {
        if (_statuses == null) {
            LoadStatuses();
        }
        return _statuses[status];
    }

    public static Town.Construction GetMigrationStatus() {
        if (_statuses == null) {
            LoadStatuses();
        }
        return _migration;
    }

    /// <summary>
    /// Returns the construction (a stage or the migration) by name, for loading a saved game.
    /// </summary>
    public static Town.Construction GetConstruction(string name) {
        if (_statuses == null) {
            LoadStatuses();
        }
        return name == _migration._name ? _migration : _statuses.Find(item => item._name == name);
    }
}

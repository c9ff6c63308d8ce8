using System.Collections.Generic;
using System.Xml;

public class TownStatsProvider {
    // ---- Town stages (index = TownController.Status) and migration ----
    private static List<Town.Construction> _statuses;
    private static Town.Construction _migration;

    /// <summary>
    /// Načte ze souboru stupně města a stěhování.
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
    /// Vrátí stupeň města (jeho stavbu) dle indexu.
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
    /// Vrátí stavbu (stupeň nebo stěhování) dle jména, pro načtení uložené hry.
    /// </summary>
    public static Town.Construction GetConstruction(string name) {
        if (_statuses == null) {
            LoadStatuses();
        }
        return name == _migration._name ? _migration : _statuses.Find(item => item._name == name);
    }
}

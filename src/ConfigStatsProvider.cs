using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ConfigStatsProvider {
    // ---- Fortifications ----
    private static List<UnitStats> _fortifications = new List<UnitStats>();

    /// <summary>
    /// Načte ze souboru definice jednotek a vytvoří šablony UnitStats z nich.
    /// </summary>
    private static void LoadFortifications() {
        // Loads once, the first time a fortification is requested. Every entry gets the neutral
        // faction, whatever the file says.
        XmlNode unitsXml = XmlHelper.LoadXml("units/fortifications", string.Empty);
        foreach (XmlNode unitXml in unitsXml) {
            // Each child node of the loaded root becomes one template, kept in file order.
            UnitStats unitStats = new FortificationStats(new Faction("neutral"), unitXml);
            _fortifications.Add(unitStats);
        }
    }

    /// <summary>
    /// Vrátí kopii šablony opevnění.
    /// </summary>
    /// <param name="type">Název typu jednotky</param>
    /// <returns>Jednotka</returns>
    public static UnitStats GetFortification(string type, string name) {
        string typeName = type + name;
        // An empty list means not loaded yet. If the file has no entries, it is reread on every
        // call.
        if (_fortifications.Count == 0) {
            LoadFortifications();
        }
        UnitStats unitModel = _fortifications.Find(item => item.Name == typeName);
        return unitModel != null ? unitModel.Clone() : null;
    }

    // ---- Spells ----
    private static Dictionary<string, MagicAbility> _spellsTable;

    /// <summary>
    /// Načte ze souboru definice kouzel.
    /// </summary>
    private static void LoadSpells() {
        _spellsTable = new Dictionary<string, MagicAbility>();
        XmlNode xmls = XmlHelper.LoadXml("spells/SpellsList", string.Empty);
        foreach (XmlNode xml in xmls) {
            // Every entry in the spell list must create a MagicAbility, or the cast throws.
            MagicAbility spell = (MagicAbility) Ability.Create(xml);
            _spellsTable[spell.Name] = spell;
        }
    }

    /// <summary>
    /// Vrátí list kouzel dle zadaného kruhu magie a obtížnosti
    /// </summary>
    /// <param name="circle">Zadaný kruh magie</param>
    /// <param name="level">Zadaná obtížnost</param>
    /// <returns>Seznam kouzel</returns>
    public static List<MagicAbility> GetSpellList(MagicAbility.Circle circle = MagicAbility.Circle.Magic, int level = 0) {
        if (_spellsTable == null) {
            LoadSpells();
        }
        List<MagicAbility> spellList = new List<MagicAbility>();
        foreach (KeyValuePair<string, MagicAbility> pair in _spellsTable) {
            if (level > 0 && level != pair.Value.Level) {
                continue;
            }
            if (circle != MagicAbility.Circle.Magic && pair.Value.GetCircle() != circle && pair.Value.GetCircle() != MagicAbility.Circle.Magic) {
                continue;
            }
            spellList.Add(pair.Value);
        }
        return spellList;
    }

    /// <summary>
    /// Vrátí konfiguraci kouzla s danným jménem.
    /// </summary>
    /// <param name="name">Jméno kouzla</param>
    /// <returns>Konfigurace kouzla</returns>
    public static MagicAbility GetSpell(string name) {
        if (_spellsTable == null) {
            LoadSpells();
        }
        // The indexer throws KeyNotFoundException for an unknown name, unlike GetArtifact, which
        // returns null.
        return _spellsTable[name];
    }

    // ---- Abilities ----
    private static Dictionary<string, Ability> _abilitiesTable;

    // ---- Artifacts ----
    private static Dictionary<string, Artifact> _artifacts;

    /// <summary>
    /// Načte soubor relikvii
    /// </summary>
    private static void LoadArtifacts() {
        _artifacts = new Dictionary<string, Artifact>();
        XmlNode xmls = XmlHelper.LoadXml("units/artifacts", string.Empty);
        foreach (XmlNode xml in xmls) {
            string name = XmlHelper.GetAttr(xml, "name", null);
            _artifacts[name] = Artifact.Create(xml);
        }
    }

    /// <summary>
    /// Vrátí konfiguraci relikvie
    /// </summary>
    /// <param name="name">Jméno relikvie</param>
    /// <returns>Konfigurace relikvie</returns>
    public static Artifact GetArtifact(string name) {
        if (_artifacts == null) {
            LoadArtifacts();
        }
        // Returns null for an unknown name instead of throwing.
        return _artifacts.ContainsKey(name) ? _artifacts[name] : null;
    }

    /// <summary>
    /// Vrátí list relikvii
    /// </summary>
    /// <returns>Seznam relikvii</returns>
    public static List<string> GetArtifactsList() {
        if (_artifacts == null) {
            LoadArtifacts();
        }
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, Artifact> pair in _artifacts) {
            names.Add(pair.Value.Name);
        }
        return names;
    }
}

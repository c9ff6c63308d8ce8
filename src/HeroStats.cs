/*
 * Holds stats that only heroes have: experience, carried artifacts and per-level bonuses read from
 * "levelUp" nodes. AddExperience raises the level while the configured threshold for the next
 * level is reached, capped at 5. Each new level that has a bonus applies that LevelBonus, its
 * passives and any new ability, and shows a window to a human owner. Artifacts are added as
 * passives together with their own passives. Deserialize replays experience and artifacts through
 * AddExperience and AddArtifact, so levels and passives are rebuilt rather than read directly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Object = UnityEngine.Object;

public class HeroStats : UnitStats {

    private int _experience = 0;
    private List<Artifact> _artifacts = new List<Artifact>();
    private Dictionary<int, LevelBonus> _levelBonuses = new Dictionary<int, LevelBonus>();
    
    public HeroStats(Faction faction, XmlNode node) : base(faction, node) {
        
    }

    /// <summary>
    /// Copies experience but shares the source's level-bonus dictionary by reference; the clone's
    /// artifact list starts empty.
    /// </summary>
    protected HeroStats(UnitStats unit) : base(unit) {
        var hero = unit as HeroStats;
        _experience = hero._experience;
        _levelBonuses = hero._levelBonuses;
    }

    public override UnitStats Clone() {
        return new HeroStats(this);
    }

    protected override void LoadAttribute(XmlNode node)
    {
        switch (node.Name) {
            case "levelUp":
                var levelBonus = LevelBonus.Create(node);
                // Keyed by the level attribute, or 0 when it is absent; Dictionary.Add throws if a
                // second bonus has the same level.
                _levelBonuses.Add(XmlHelper.GetAttrInt(node, "level", 0), levelBonus);
                break;
                
            default:
                base.LoadAttribute(node);
                break;
        }
    }

    public override int ExperienceFor() {
        // Both rewards grow with level: a level 3 hero is worth 60 experience and 150 gold.
        return 2 * Level * 10;
    }

    public override int GoldFor() {
        return 50 * Level;
    }

    public int GetExperience() {
        return _experience;
    }

    public override UnitStats.Type GetUnitType() {
        return UnitStats.Type.HERO;
    }

    public ReadOnlyCollection<Artifact> GetArtifacts() {
        return _artifacts.AsReadOnly();
    }

    public void AddArtifact(Artifact artifact) {
        _artifacts.Add(artifact);
        PassiveAdd(artifact);
        foreach (var passive in artifact.GetPassives()) {
            PassiveAdd(passive);
        }
    }

    /// <summary>
    /// Undoes AddArtifact: the artifact passive itself and its passives.
    /// </summary>
    public void RemoveArtifact(Artifact artifact) {
        _artifacts.Remove(artifact);
        PassiveRemove(artifact);
        var passives = artifact.GetPassives();
        foreach (var passive in passives) {
            PassiveRemove(passive);
        }
    }

    public List<Tuple<int, PassiveAbility>> GetLockedPassives() {
        var passives = new List<Tuple<int, PassiveAbility>>();
        // Lists the bonuses of levels not yet reached, up to 5, each tagged with its level; at
        // level 2, for example, it covers levels 3, 4 and 5.
        for (int level = _level + 1; level <= 5; level++) {
            if (!_levelBonuses.ContainsKey(level))
                continue;
            var levelBonus = _levelBonuses[level];
            foreach (var passiveAbility in levelBonus.GetPassives()) {
                passives.Add(new Tuple<int, PassiveAbility>(level, passiveAbility));
            }
        }
        return passives;
    }
    
    private void LevelUp(PlayerController owner) {
        // The level rises even when no bonus is defined for it.
        _level++;
        if (!_levelBonuses.ContainsKey(_level))
            return;
        var levelBonus = _levelBonuses[_level];
        PassiveAdd(levelBonus);
        foreach (var passive in levelBonus.GetPassives()) {
            PassiveAdd(passive);
        }
        if (levelBonus.newAbility != null) {
            _abilities.Add(levelBonus.newAbility);
        }
        var human = owner as HumanPlayer;
        // A null or non-human owner gets no window.
        if (human) {
            human.AddEvent(LevelUpWindow.Create(this, levelBonus));
        }
    }
    
    public void AddExperience(int amount, PlayerController owner = null) {
        _experience += amount;
        // Loops so one large gain can grant several levels; the level test stops it at 5.
        while (_experience >= Config.ExperienceForLevel(_level+1) && _level < 5) {
            LevelUp(owner);    
        }
    }

    public override void Serialize(XmlWriter writer)
    {
        writer.WriteStartElement("hero");
        SerializeStats(writer);
        writer.WriteAttributeString("experience", _experience.ToString());
        foreach (var artifact in _artifacts) {
            writer.WriteElementString("artifact", artifact.Name);
        }
        writer.WriteEndElement();
    }
    
    private void DeserializeArtifact(XmlNode node) {
        var artifact = ConfigStatsProvider.GetArtifact(node.InnerText);
        if (artifact != null)
            AddArtifact(artifact);
    }

    public override void Deserialize(XmlNode node) {
        base.Deserialize(node);
        if (XmlHelper.HasAttr(node, "experience"))
            AddExperience(XmlHelper.GetAttrInt(node, "experience", _experience));
        foreach (XmlNode child in node) {
            if (child.Name == "artifact")
                DeserializeArtifact(child);
        }
        // Lives are read after the artifacts are added.
        _lives = XmlHelper.GetAttrInt(node, "lives", _lives);
    }
}

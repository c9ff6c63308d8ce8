/*
 * Checks the game data that Scene.Boot loads: unit and hero templates for each faction, hero
 * levels and their bonuses, town stages, artifacts, and spell and passive names from the XML
 * files. Several asserts check that the providers hand out copies, so that changing a returned
 * unit or list leaves the stored data unchanged. The elves faction is kept in a static field that
 * all tests share.
 */
using System.Linq;
using System.Xml;
using Xunit;

public class DataTests
{
    static readonly Faction Elves = new Faction("elves");

    [Fact]
    public void UnitTemplatesLoadPerFactionAndAreHandedOutAsCopies()
    {
        Scene.Boot();
        // Every unit name of each of the five factions at argument 0, and every hero name, must
        // resolve to a unit with a main attack.
        foreach (var faction in new[] { "elves", "orcs", "undead", "dwarfs", "neutral" })
            foreach (var name in UnitStatsProvider.GetUnitNamesList(new Faction(faction), 0).Concat(UnitStatsProvider.GetHeroNamesList(new Faction(faction))))
                Assert.NotNull(UnitStatsProvider.GetUnit(faction, name).MainAttackAbility);

        var wolf = UnitStatsProvider.GetUnit(Elves, "Wolf");
        // Damages a copy. A unit fetched again must still have full lives, so the template stays
        // untouched.
        wolf.Damage(5);
        Assert.Equal(wolf.GetMaxLives(), UnitStatsProvider.GetUnit(Elves, "Wolf").GetLives());

        // Clearing the returned list must not empty the provider's own list.
        UnitStatsProvider.GetHeroNamesList(Elves).Clear();
        Assert.Equal(new[] { "Krotos", "Deidra" }, UnitStatsProvider.GetHeroNamesList(Elves));
        Assert.Null(UnitStatsProvider.GetUnit(Elves, "Nobody"));
        // A faction with no data gives an empty list, not null.
        Assert.Empty(UnitStatsProvider.GetUnitNamesList(new Faction("humans"), 0));
    }

    [Fact]
    public void HeroLevelsUpThroughItsBonusesUpToFive()
    {
        Scene.Boot();
        var hero = (HeroStats)UnitStatsProvider.GetUnit(Elves, "Krotos");
        // One point short of the level 3 threshold leaves the hero at level 2.
        hero.AddExperience(Config.ExperienceForLevel(3) - 1);
        Assert.Equal(2, hero.Level);
        hero.AddExperience(1);
        Assert.Equal(3, hero.Level);
        Assert.Contains(hero.Passives, p => p.Name == "Heroism");
        // The level stops at 5 however much experience is added, and by then no passive is still
        // locked.
        hero.AddExperience(100000);
        Assert.Equal(5, hero.Level);
        Assert.Contains(hero.Passives, p => p.Name == "Tireless");
        Assert.Empty(hero.GetLockedPassives());
        // A fresh copy of the hero is still at level 1, so the level-ups changed only the copy.
        Assert.Equal(1, UnitStatsProvider.GetUnit(Elves, "Krotos").Level);
    }

    [Fact]
    public void TownStagesAndArtifactsLoadAndArtifactsComeOffAgain()
    {
        Scene.Boot();
        // Status 2 and the "town" construction must be the very same object.
        Assert.Same(TownStatsProvider.GetStatus(2), TownStatsProvider.GetConstruction("town"));
        Assert.NotNull(TownStatsProvider.GetConstruction("migration"));

        var banner = ConfigStatsProvider.GetArtifact("Banner Of Courage");

        var hero = (HeroStats)UnitStatsProvider.GetUnit(Elves, "Krotos");
        var boots = ConfigStatsProvider.GetArtifact("Swift Boots");
        hero.AddArtifact(boots);
        hero.AddArtifact(banner);
        // With both artifacts the hero has 10 moves. With both removed it has 8.
        Assert.Equal(10, hero.GetMaxMoves());
        Assert.Contains(hero.Passives, p => p.Name == "Fearless");
        hero.RemoveArtifact(boots);
        hero.RemoveArtifact(banner);
        Assert.Equal(8, hero.GetMaxMoves());
        // Removing the artifacts must also take away the Fearless passive and any Artifact entry
        // in Passives.
        Assert.DoesNotContain(hero.Passives, p => p.Name == "Fearless" || p is Artifact);
    }

    [Fact]
    public void NamesInCodeAndDataResolveAndEveryPassiveClassIsListed()
    {
        Scene.Boot();
        // WorldMapAdapter deals each town 3, 2 and 2 spells of levels 1 to 3 from its circle.
        foreach (var circle in new[] { MagicAbility.Circle.Magic, MagicAbility.Circle.Dark, MagicAbility.Circle.Light })
            Assert.Equal(new[] { true, true, true }, new[] { 3, 2, 2 }.Select((n, i) => ConfigStatsProvider.GetSpellList(circle, i + 1).Count >= n));
        Assert.IsType<RaiseDeadAbility>(ConfigStatsProvider.GetSpell("Raise Dead"));
        // Starts with two names on top of those gathered from the files below.
        var names = new[] { "No Corpse", "Invisible" }.ToList();
        var tags = new[] { "passive", "addpassive", "addpassiveenemy", "addpassivefriendly", "addpassiveself" };
        foreach (var file in new[] { "units/elves/configs", "units/orcs/configs", "units/undead/configs", "units/dwarfs/configs", "units/neutral/configs", "units/artifacts", "spells/PassivesList", "spells/SpellsList" })
            foreach (XmlNode node in XmlHelper.LoadXml(file).SelectNodes("//*"))
                if (tags.Contains(node.Name.ToLower()) && node.Attributes.Count == 0)
                    names.Add(node.InnerText);
                else if (node.Name == "CastSpell")
                    Assert.NotNull(ConfigStatsProvider.GetSpell(node.InnerText));
        foreach (var name in names.Distinct())
            Assert.True(PassiveAbility.Create(name)?.Name == name, name);
        Assert.Null(PassiveAbility.Create("Nothing"));

        var listed = XmlHelper.LoadXml("spells/PassivesList").SelectNodes("Ability/@type").Cast<XmlNode>().Select(a => a.Value).ToList();
        foreach (var type in typeof(PassiveAbility).Assembly.GetTypes())
            if (type.IsSubclassOf(typeof(PassiveAbility)) && !type.IsAbstract && !typeof(MultiPassiveAbility).IsAssignableFrom(type))
                Assert.True(listed.Contains(type.Name), type.Name);
    }
}

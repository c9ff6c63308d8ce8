// Towns, armies and heroes: the town panel, the army panel and hero growth, played in the
// arena through the handlers the panels' buttons and items call.
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TownArmyTests
{
    static TownPanelController Town => Object.FindObjectOfType<TownPanelController>();
    internal static ArmyPanelController Panel => Object.FindObjectOfType<ArmyPanelController>();
    /// <summary>
    /// Slot i is the i-th child of the army panel's "slots" transform.
    /// </summary>
    static Transform Slot(int i) => Panel.transform.Find("slots").GetChild(i);
    internal static ArmyPanel.UnitItem Item(int i) => Slot(i).GetComponentInChildren<ArmyPanel.UnitItem>();
    /// <summary>
    /// First throws when the town offers no unit with that name.
    /// </summary>
    static TownPanel.UnitItem Recruit(string name) => Town.GetComponentsInChildren<TownPanel.UnitItem>().First(i => i.GetUnit()._name == name);
    static XmlElement At(XmlElement root, string path) => (XmlElement)root.SelectSingleNode(path);

    /// The demo map without the computer's army (so its turns are short), changed by edit.
    static void Start(System.Action<XmlElement> edit = null)
    {
        Arena.Start(Arena.Demo(doc => {
            // Removing the computer's army keeps its turns short; the caller's edit runs
            // afterwards on the same document.
            XmlElement root = doc.DocumentElement, computer = At(root, "players/player[@id=1]");
            computer.RemoveChild(At(computer, "army"));
            edit?.Invoke(root);
        }));
    }

    static string Elves(params string[] types) => string.Concat(types.Select(t => "<unit faction='elves' type='" + t + "'/>"));

    static void AddArmy(XmlElement player, int x, int y, string units)
    {
        // PrependChild makes the new army the player's first army element, ahead of any others in
        // document order.
        var army = (XmlElement)player.PrependChild(player.OwnerDocument.CreateElement("army"));
        army.SetAttribute("name", "armyPrefab");
        army.SetAttribute("x", x.ToString());
        army.SetAttribute("y", y.ToString());
        army.InnerXml = units + string.Concat(Enumerable.Repeat("<none/>", 7 - units.Split("<unit").Length));
    }

    /// Taps the town; with an army in it, picks "select town" from the offered actions.
    static TownController OpenTown()
    {
        Arena.Tap(1, 6);
        // With an army inside the town the tap offers actions, and the last one selects the town;
        // without an army no modal appears and the null check skips this step.
        Arena.Top<ActionSelectionModal>()?.GetComponentsInChildren<ActionSelectionItem>().Last().OnClick();
        Engine.Step(1);
        return Town.GetTown();
    }

    static void Days(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Each day is an EndTurn followed by Continue.
            Arena.EndTurn();
            Arena.Continue();
        }
    }

    internal static void TapItem(int slot)
    {
        // A press and release with no drag in between toggles whether the unit in that slot is
        // active.
        var data = new PointerEventData();
        Item(slot).OnPointerDown(data);
        Item(slot).OnPointerUp(data);
        Engine.Step(1);
    }

    /// Drags the unit item of one army-panel slot and drops it over another slot.
    static void Drag(int from, int to)
    {
        ArmyPanel.UnitItem item = Item(from);
        // The drag starts at the item's own position and ends over the target slot, where the drop
        // is resolved.
        var data = new PointerEventData { position = item.transform.position };
        item.OnBeginDrag(data);
        data.position = Slot(to).position;
        item.OnDrag(data);
        item.OnEndDrag(data);
        Engine.Step(1);
    }

    [Fact]
    public void TownPanelShowsUnitsAndSpellsAndRecruitsIntoGarrison()
    {
        Start();
        TownController town = OpenTown();
        Assert.True(Arena.UI.IsTownSelected());
        Assert.Equal(new[] { "ElvenArcher", "Wolf" }, Town.GetComponentsInChildren<TownPanel.UnitItem>().Select(i => i.GetUnit()._name));
        Arena.UI.ShowTownSpells();
        Assert.NotNull(Town.transform.Find("rightSide/spells/level1/slot0").GetComponentInChildren<Modal.SpellItem>());
        Arena.UI.ShowTownUnits();
        // Three buys are tried; the third is refused.
        for (int i = 0; i < 3; i++)
            Recruit("Wolf").OnBuyButton();
        // the third is refused: the week's production is spent
        Assert.Equal(1000 - 2 * 60, Arena.Human.GetGold());
        Assert.Equal("0", Recruit("Wolf")._production.text);
        ArmyController garrison = town.GetArmy();
        // The recruits land in the garrison's third slot, and the garrison becomes the selected
        // unit.
        Assert.Equal(2, garrison.GetUnit(2).GetCount());
        Assert.Same(garrison, Arena.UI.SelectedUnit());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void RecruitIsRefusedByFullGarrisonOrShortGold()
    {
        Start(r => {
            At(r, "players/player").SetAttribute("gold", "100");
            // Six elf stacks fill the army, so a new unit type has no room, while a type already
            // present stacks.
            AddArmy(At(r, "players/player"), 1, 6, Elves("ElvenArcher", "ElvenRaider", "Druid", "Phoenix", "Ent", "Deidra"));
        });
        TownController town = OpenTown();
        Recruit("Wolf").OnBuyButton(); // no room for a new type
        Assert.False(town.GetArmy().HasUnit("Wolf"));
        Recruit("ElvenArcher").OnBuyButton(); // joins its stack
        Recruit("ElvenArcher").OnBuyButton(); // 30 gold left
        Assert.Equal(2, town.GetArmy().GetUnit(0).GetCount());
        // Two archers took 70 of the 100 gold, 35 each.
        Assert.Equal(30, Arena.Human.GetGold());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void UpgradeIsBuiltOverDaysAndTheDemoStopsAtTown()
    {
        // Fireball is added to the town's spells, which the owner learns only once the town
        // reaches the Town status.
        Start(r => At(r, "players/player/town/spells").InnerXml += "<spell>Fireball</spell>");
        TownController town = OpenTown();
        Town.OnMigrate();
        // The town already has its owner's faction, so no migration dialog opens.
        Assert.Null(Arena.Top<TownMigrateModal>()); // the town has its owner's faction
        Town.OnUpgrade();
        TownUpgradeModal modal = Arena.Top<TownUpgradeModal>();
        Assert.Equal("1000", modal._price.text);
        Assert.Equal("3", modal._turns.text);
        modal.OnUpgrade();
        Assert.Equal(0, Arena.Human.GetGold());
        // Building takes three days: after two the status is still Village, after the third it is
        // Town.
        Days(2);
        Assert.Equal(TownController.Status.Village, town.GetStatus());
        Days(1);
        Assert.Equal(TownController.Status.Town, town.GetStatus());
        Assert.Contains(Arena.Human.GetSpells(), s => s.Name == "Fireball");
        Assert.Equal(3, town.GetProducedUnits().First(u => u._name == "Wolf")._productionMax);
        // Income after the upgrade is 100 plus two bonuses of 50.
        Assert.Equal(100 + 50 + 50, town.DayIncome(ResourceType.GOLD));
        int gold = Arena.Human.GetGold();
        OpenTown();
        Town.OnUpgrade();
        // A further upgrade in the demo is refused with a hint, and neither gold nor construction
        // changes.
        Arena.Top<TownUpgradeModal>().OnUpgrade();
        Assert.NotNull(Arena.Top<Modal.SimpleHint>());
        Assert.Equal(gold, Arena.Human.GetGold());
        Assert.False(town.IsUnderConstruction());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void MigrationTakesOwnersFactionAndCancelRefundsDaysLeft()
    {
        // A strong garrison keeps the computer's army, which goes for the town, away.
        Start(r => { At(r, "players/player/town").SetAttribute("faction", "undead"); At(r, "players/player/town").SetAttribute("status", "2"); AddArmy(At(r, "players/player"), 1, 6, Elves("Ent", "Ent")); });
        TownController town = OpenTown();
        Town.OnMigrate();
        Arena.Top<TownMigrateModal>().OnMigrate();
        // Migrating costs 300 of the 1000 gold.
        Assert.Equal(700, Arena.Human.GetGold());
        Days(1);
        int gold = Arena.Human.GetGold();
        OpenTown();
        Town.OnMigrate();
        Arena.Top<YesNoWindow>().OnYes();
        // Cancelling after one of the three days refunds two thirds: 300 * 2 / 3 = 200 in integer
        // arithmetic.
        Assert.Equal(gold + 300 * 2 / 3, Arena.Human.GetGold());
        Assert.False(town.IsUnderConstruction());
        Town.OnMigrate();
        Arena.Top<TownMigrateModal>().OnMigrate();
        Days(3);
        Assert.Equal("elves", town.GetFaction().GetName());
        // A later migration finishes after three days and keeps the wolf production bonus of the
        // Town status.
        Assert.Equal(3, town.GetProducedUnits().First(u => u._name == "Wolf")._productionMax); // the Town's bonus stays
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void TappedUnitsMoveOnAndTheRestStaysThenTheArmiesMerge()
    {
        Start();
        Arena.Tap(3, 3);
        ArmyController wolves = Arena.Army(3, 3);
        // After the tap only the wolves stay active, so the walk takes them away and the hero
        // remains behind as a new army at (3, 3).
        TapItem(1); // only the wolves stay active
        Arena.Walk(3, 3, 5, 3);
        ArmyController hero = Arena.Army(3, 3);
        Assert.Equal("Krotos", hero.GetMainUnit().Name);
        Assert.Same(wolves, Arena.Army(5, 3));
        Assert.Null(wolves.GetHero());
        Panel.Deselect();
        Arena.Tap(3, 3);
        Arena.Tap(5, 3);
        // The first offered action walks over and joins the other army.
        Arena.Top<ActionSelectionModal>().GetComponentInChildren<ActionSelectionItem>().OnClick();
        // The walk and the merge are given up to 200 steps to finish.
        for (int i = 0; i < 200 && Arena.UI.IsActionInProgress(); i++)
            Engine.Step(1);
        // A destroyed Unity object compares false, so the hero's army must be gone after the
        // merge.
        Assert.False(hero);
        Assert.Equal("Krotos", wolves.GetHero().Name);
        Assert.Same(wolves, Arena.UI.SelectedUnit());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void DraggedStacksSplitMergeAndSwap()
    {
        Start();
        ArmyController army = Arena.Walk(3, 3, 4, 3);
        // Dropping a stack on an empty slot opens the split bar; the slider value 2 moves two of
        // the five and the blocker click confirms.
        Drag(1, 4);
        SplitBarController split = Panel._splitBar;
        Assert.True(split._bar.IsVisible());
        split._bar._slider.value = 2;
        split._blocker.onClick.Invoke();
        Assert.Equal(3, army.GetUnit(1).GetCount());
        Assert.Equal(2, army.GetUnit(4).GetCount());
        Assert.Equal(army.GetUnit(4).GetMoves(), army.GetUnit(1).GetMoves()); // as tired as before
        GameObject dragged = Item(1).gameObject;
        // Dropping onto a stack of the same type merges them, 3 + 2 = 5, and destroys the dragged
        // item.
        Drag(1, 4);
        Assert.Equal(5, army.GetUnit(4).GetCount());
        Assert.Null(army.GetUnit(1));
        Assert.False(dragged); // no stray item left
        // Stacks of different types swap their slots.
        Drag(0, 4);
        Assert.Equal("Wolf", army.GetUnit(0).Name);
        Assert.Equal("Krotos", army.GetUnit(4).Name);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ArmyWithoutActiveUnitStaysAndFullArmyJoinsNone()
    {
        Start(r => AddArmy(At(r, "players/player"), 5, 3, Elves("ElvenArcher", "ElvenRaider", "Druid", "Phoenix", "Ent")));
        Arena.Tap(3, 3);
        ArmyController army = Arena.Army(3, 3);
        // A single unit moves without asking for a split.
        Drag(0, 3); // a single unit: no split bar
        Assert.False(Panel._splitBar._bar.IsVisible());
        Assert.Equal("Krotos", army.GetUnit(3).Name);
        // 5 stacks there and 2 new types here: no walk to join, only "select"
        Arena.Tap(5, 3);
        // Five stacks there plus two types here would need seven slots, so only "select" is
        // offered.
        Assert.Single(Arena.Top<ActionSelectionModal>().GetComponentsInChildren<ActionSelectionItem>());
        Arena.Top<ActionSelectionModal>().Close();
        TapItem(1);
        // The second tap deactivates the last active unit, so the walk moves nothing and the army
        // stays at (3, 3).
        TapItem(1); // the last active unit is let go
        Arena.Walk(3, 3, 3, 4);
        Assert.Same(army, Arena.Army(3, 3));
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void HeroGainsLevelAndWinsTheLosersArtifact()
    {
        Start(r => {
            // 90 experience makes the hero reach level 2 after the battle.
            At(r, "players/player/army/unit").SetAttribute("experience", "90");
            AddArmy(At(r, "players/player[@id=1]"), 5, 3, "<unit faction='undead' type='Lucius'><artifact>Iron Shield</artifact></unit>");
        });
        var hero = (HeroStats)Arena.Army(3, 3).GetHero();
        var lucius = (HeroStats)Arena.Army(5, 3).GetHero();
        Assert.Equal(6, lucius.Defense());
        Arena.Walk(3, 3, 5, 3);
        Arena.Top<BattleWindow>().OnAutomatic();
        Engine.Step(1);
        Arena.Top<BattleVictoryWindow>().Close();
        Engine.Step(1);
        Assert.Equal("+5", Arena.Top<LevelUpWindow>()._lives.text);
        Assert.Equal(2, hero.Level);
        Assert.Equal(35, hero.GetMaxLives());
        Assert.Equal(4 + 2, hero.Defense());
        // The loser's defense drops from 6 to 4 when the shield is taken, and the winner's 4 gains
        // the same 2.
        Assert.Equal(4, lucius.Defense()); // taken off with the artifact
        Assert.Empty(lucius.GetArtifacts());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ArtifactBonusLastsOnTheMapAndCountsOnceInBattle()
    {
        Start(r => At(r, "players/player/army/unit").InnerXml = "<artifact>Swift Boots</artifact>");
        // A day passes, so moves are refreshed with the boots' bonus of 2.
        Days(1);
        Assert.Equal(8 + 2, Arena.Army(3, 3).GetHero().GetMoves());
        SpellTests.Battle(3, 3);
        var krotos = BattleTests.Unit(Arena.Human, 0);
        // In battle the moves are 8 + 2 as well; the bonus is not added a second time.
        Assert.Equal(8 + 2, krotos.Moves);
    }
}

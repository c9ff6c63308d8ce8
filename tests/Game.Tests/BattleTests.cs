// Battles: what a battle in the arena does, played through the battle UI's handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// The battle UI is read from the running game on every access, so it follows the new
    /// controller after each Arena.Start.
    /// </summary>
    static BattleUIController B => Arena.Game._battleUI;
    /// <summary>
    /// Player 1 is the computer; Arena.Human is player 0.
    /// </summary>
    static PlayerController Computer => Arena.Game._players.Player(1);
    internal static ArmyController ArmyOf(PlayerController p, int i = 0) => p._armies.GetChild(i).GetComponent<ArmyController>();
    /// <summary>
    /// Battle units are taken by sibling order under the player's battle-units transform, so an
    /// index names the same unit only while that order is kept.
    /// </summary>
    internal static BattleUnitController Unit(PlayerController p, int i) => p._battleUnits.GetChild(i).GetComponent<BattleUnitController>();
    /// <summary>
    /// These are hexes of the battle playground; Arena.Hex reads the world map instead.
    /// </summary>
    static HexagonController Hex(int x, int y) => B._playground.GetHex(x, y);
    static int Lives(BattleUnitController unit) => unit.GetUnitStats().GetTotalLives();

    /// <summary>
    /// The fetched stats get their stack count set to count, one by default, before they are handed
    /// to Set.
    /// </summary>
    static UnitStats U(string faction, string name, int count = 1)
    {
        UnitStats stats = UnitStatsProvider.GetUnit(faction, name);
        stats._count = count;
        return stats;
    }

    /// <summary>
    /// The army's units become exactly the given ones, in order, and the army is returned so the
    /// call can nest inside Fight.
    /// </summary>
    static ArmyController Set(ArmyController army, params UnitStats[] units)
    {
        army.SetUnits(new List<UnitStats>(units));
        return army;
    }

    // The human defends, so it moves first; the computer attacks with its army.
    static void Fight(ArmyController defender = null, ArmyController attacker = null)
    {
        // StartBattle takes the attacker first; with no arguments the computer's first army
        // attacks the human's first army.
        Arena.Game.StartBattle(attacker ?? ArmyOf(Computer), defender ?? ArmyOf(Arena.Human));
        Engine.Step(20); // the camera zooms in
    }

    /// <summary>
    /// SetField puts the unit straight onto the hex without ordering a move, so tests can arrange
    /// the field at will.
    /// </summary>
    static void Place(BattleUnitController unit, int x, int y) => unit.SetField(Hex(x, y).gameObject);

    // A press on the hex through the map input; a long one is held past 0.3 s.
    static void Click(int x, int y, bool hold = false) => Arena.Press(Arena.Game._inputController, Hex(x, y).transform.position, hold);

    // Selects the unit on from, then targets and confirms the hex, and waits for the actions.
    static void Order(int fromX, int fromY, int x, int y)
    {
        // The first click is skipped when the unit on from is already selected, because a click on
        // the selected unit deselects it, as UnitsAreSelectedDeselectedAndInspected shows.
        if (B.SelectedUnit() == null || B.SelectedUnit().Hex != Hex(fromX, fromY))
            Click(fromX, fromY);
        // The first click on the target previews the path or attack, and the second confirms it.
        Click(x, y);
        Click(x, y);
        Wait();
    }

    /// <summary>
    /// Frames are stepped one at a time while an action runs, but at most frames of them, so a
    /// stuck action ends the wait instead of hanging the test.
    /// </summary>
    static void Wait(int frames = 600)
    {
        for (int i = 0; i < frames && B.IsActionInProgress(); i++)
            Engine.Step(1);
    }

    // Steps until the human is on turn again or the battle is over.
    static void EndTurn()
    {
        B.EndTurnSimple();
        WaitTurn();
    }

    internal static void WaitTurn()
    {
        // The loop stops after 3000 frames, or once the game's active UI is no longer the battle
        // UI (the battle is over), or when the human is on turn and no action runs.
        for (int i = 0; i < 3000 && Arena.Game._ui == B && (B.CurrentPlayer() != Arena.Human || B.IsActionInProgress()); i++)
            Engine.Step(1);
    }

    [Fact]
    public void ArmiesMeetingOpenThePreviewThatStartsTheBattleByHand()
    {
        Arena.Start();
        // A stack of 1000 or more shows 999 under it.
        Arena.Walk(3, 3, 6, 6).GetUnit(1)._count = 1000;
        // Walking onto the army at (6, 6) leaves the battle preview as the top window.
        BattleWindow window = Arena.Top<BattleWindow>();
        Assert.Equal("88%", window._chance.text);
        Assert.True(window._retreatButton.gameObject.activeSelf);
        // Choosing the manual battle hands control to the battle UI one frame later.
        window.OnManual();
        Engine.Step(1);
        Assert.Same(B, Arena.Game._ui);
        // In this battle the independents are on turn first, and the human's units stand at (5, 5)
        // and (6, 4).
        Assert.Same(Arena.Game.GetIndependents(), B.CurrentPlayer());
        Assert.Equal(new[] { Hex(5, 5), Hex(6, 4) }, Arena.Human._battleUnits.Cast<Transform>().Select(t => t.GetComponent<BattleUnitController>().Hex));
        Assert.Equal(Hex(5, 15), Unit(Arena.Game.GetIndependents(), 0).Hex);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ThePreviewResolvesTheBattleAutomaticallyOrRetreats()
    {
        Arena.Start();
        ArmyController army = Arena.Walk(3, 3, 6, 6);
        // Retreating puts the army back on (4, 5) and leaves the world UI active.
        Arena.Top<BattleWindow>().OnRetreat();
        Engine.Step(1);
        Assert.Same(Arena.Hex(4, 5), army.Hex);
        Assert.Same(Arena.UI, Arena.Game._ui);

        int gold = Arena.Human.GetGold();
        // The preview is reopened for the same two armies, now from the hex the army retreated to.
        Arena.UI.WantToBattle(army, Arena.Army(6, 6), army.Hex);
        Arena.Top<BattleWindow>().OnAutomatic();
        Engine.Step(2);
        // The automatic result is in after two frames: the independents have no armies left, a
        // victory window is on top, and the human's gold has grown.
        Assert.Equal(0, Arena.Game.GetIndependents()._armies.childCount);
        Assert.NotNull(Arena.Top<BattleVictoryWindow>());
        Assert.True(Arena.Human.GetGold() > gold);
    }

    [Fact]
    public void UnitsAreSelectedDeselectedAndInspected()
    {
        Arena.Start();
        Fight();
        // (6, 16) holds the human's second unit. A click there selects it and fills the unit
        // panel, and a second click deselects it.
        Click(6, 16);
        BattleUnitController wolf = Unit(Arena.Human, 1);
        Assert.Same(wolf, B.SelectedUnit());
        Assert.Same(wolf, B.GetComponentInChildren<UnitPanelController>().GetUnit());
        Click(6, 16);
        Assert.Null(B.SelectedUnit());
        // A short press on the mummies at (6, 4) opens only a hint. A held press, ten frames
        // between down and up in Arena.Press, opens the full stats window.
        Click(6, 4);
        Assert.NotNull(Arena.Top<UnitHintModal>());
        Click(6, 4, true);
        UnitStatsWindow stats = Arena.Top<UnitStatsWindow>();
        Assert.Equal(new[] { "Mummy", "0" }, new[] { stats._mainText.text, stats._magicResist.text });
    }

    [Fact]
    public void AUnitMovesToTheHexClickedTwice()
    {
        Arena.Start();
        Fight();
        BattleUnitController wolf = Unit(Arena.Human, 1);
        Order(6, 16, 6, 12);
        Assert.Same(Hex(6, 12), wolf.Hex);
        Assert.Same(wolf, Hex(6, 12).OccupiedBy);
        Assert.Null(Hex(6, 16).OccupiedBy);
        // The move from (6, 16) to (6, 12) leaves the wolves 2 moves and 1 action point.
        Assert.Equal(2, wolf.Moves);
        Assert.Equal(1, wolf.GetActionPoints());
    }

    [Fact]
    public void AMeleeAttackIsCounteredAtTheCostOfTheDefendersActionsUnlessTireless()
    {
        Arena.Start();
        Set(ArmyOf(Computer), U("undead", "Mummy", 4), U("orcs", "GoblinFlyer", 3));
        Fight();
        BattleUnitController krotos = Unit(Arena.Human, 0), wolves = Unit(Arena.Human, 1), mummies = Unit(Computer, 0), goblins = Unit(Computer, 1);
        // The mummies and goblins are placed right in front of the wolves at (6, 16) and the hero
        // at (5, 15), so both orders are melee attacks.
        Place(mummies, 6, 15);
        Place(goblins, 5, 14);
        Order(6, 16, 6, 15);
        // After countering, the mummies have 0 action points left, while the goblins keep 2 after
        // theirs.
        Assert.Equal(new[] { 20, 40, 0 }, new[] { Lives(mummies), Lives(wolves), mummies.GetActionPoints() });
        Order(5, 15, 5, 14);
        Assert.Equal(new[] { 22, 18, 2 }, new[] { Lives(goblins), Lives(krotos), goblins.GetActionPoints() });
    }

    [Fact]
    public void AFirstStrikerHitsBeforeTheAttackersBlow()
    {
        Arena.Start();
        Set(ArmyOf(Computer), U("elves", "Wolf", 5));
        Fight();
        BattleUnitController krotos = Unit(Arena.Human, 0), wolves = Unit(Computer, 0);
        // With 25 lives already taken, the hero dies to the wolves' first strike before his own
        // blow, so the wolves keep all 50 lives.
        krotos.GetUnitStats().Damage(25);
        Place(wolves, 6, 15);
        Order(5, 15, 6, 15);
        Assert.True(krotos.IsDead());
        Assert.Equal(50, Lives(wolves));
    }

    [Fact]
    public void AShotIsHalvedByEachUnitInItsWayUnlessGuided()
    {
        Arena.Start();
        Set(ArmyOf(Arena.Human), U("undead", "SkeletonArcher", 2), U("elves", "ElvenArcher", 3));
        Fight();
        BattleUnitController archers = Unit(Arena.Human, 0), elves = Unit(Arena.Human, 1), mummies = Unit(Computer, 1);
        Place(archers, 3, 14);
        Place(mummies, 7, 14);
        // The computer's first unit at (5, 14) stands between the archers at (3, 14) and the
        // mummies at (7, 14), in the line of the shot.
        Place(Unit(Computer, 0), 5, 14);
        Order(3, 14, 7, 14);
        Assert.Equal(36, Lives(mummies));
        Assert.Equal(16, Lives(archers));
        // The skeleton archers step aside so that the elven archers fire from the same hex, past
        // the same unit in the way.
        Place(archers, 2, 14);
        Place(elves, 3, 14);
        Order(3, 14, 7, 14);
        // The elves take the mummies from 36 to 24 lives.
        Assert.Equal(24, Lives(mummies));
    }

    [Fact]
    public void AChargeFromAfarHitsHarderAndIsNotCountered()
    {
        Arena.Start();
        Set(ArmyOf(Arena.Human), U("elves", "ElvenRaider"));
        Fight();
        BattleUnitController raider = Unit(Arena.Human, 0), mummies = Unit(Computer, 1);
        Place(mummies, 5, 10);
        Click(5, 15);
        // The first click on the far mummies only opens the preview. Its numbers are checked
        // before the second click confirms the charge.
        Click(5, 10);
        // The preview's strikes and damage are the ones dealt.
        Assert.Equal(new[] { "x2", "8" }, new[] { B._attackPreview._attacks.text, B._attackPreview._damage.text });
        Click(5, 10);
        Wait();
        // After the charge the mummies are left with 24 lives and the raider with 20.
        Assert.Equal(new[] { 24, 20 }, new[] { Lives(mummies), Lives(raider) });
    }

    [Fact]
    public void TheFirstClickOnAnEnemyPreviewsTheAttackAndItsPath()
    {
        Arena.Start();
        Fight();
        BattleUnitController mummies = Unit(Computer, 1);
        Place(mummies, 6, 12);
        Click(6, 16);
        Click(6, 12);
        Assert.True(B._attackPreview.gameObject.activeSelf);
        Assert.Equal(new[] { "x2", "10" }, new[] { B._attackPreview._attacks.text, B._attackPreview._damage.text });
        // The shown path has four markers, from the wolves to the mummies at (6, 12).
        Assert.Equal(4, B._pathController.transform.childCount);
        // Clicking the wolves again closes the preview, which is hidden after one more frame.
        Click(6, 16);
        Engine.Step(1);
        Assert.False(B._attackPreview.gameObject.activeSelf);
        // The wolves walk up to the mummies and strike as often as shown.
        Order(6, 16, 6, 12);
        // The preview showed 2 strikes of 10, so the mummies lose 20 of their 40 lives.
        Assert.Equal(40 - 2 * 10, Lives(mummies));
    }

    [Fact]
    public void EndingTheTurnLetsTheComputerPlayAndStartsANewRound()
    {
        Arena.Start();
        Fight();
        BattleUnitController wolves = Unit(Arena.Human, 1), lucius = Unit(Computer, 0);
        // The wolves are sent to (6, 18) so that round 2 can show their moves and action points
        // renewed, to 6 and 2.
        Order(6, 16, 6, 18);
        EndTurn();
        Assert.Same(Arena.Human, B.CurrentPlayer());
        Assert.Equal(2, B.GetRound());
        Assert.Equal(new[] { 6, 2 }, new[] { wolves.Moves, wolves.GetActionPoints() });
        // The computer moved Lucius off (5, 5) during its turn.
        Assert.NotSame(Hex(5, 5), lucius.Hex);
    }

    [Fact]
    public void ABattleOpenedOnTheComputersTurnOffersEndTurnOnlyOnTheHumansTurn()
    {
        Arena.Start();
        // The human attacks here, so the computer defends and moves first; the end-turn button
        // stays hidden until WaitTurn reaches the human's turn.
        Fight(ArmyOf(Computer), ArmyOf(Arena.Human));
        GameObject endTurn = B.transform.Find("endTurn").gameObject;
        Assert.Same(Computer, B.CurrentPlayer());
        Assert.False(endTurn.activeSelf);
        WaitTurn();
        Assert.Same(Arena.Human, B.CurrentPlayer());
        Assert.True(endTurn.activeSelf);
    }

    [Fact]
    public void PassivesTakeEffectAtTheirTriggers()
    {
        Arena.Start();
        Set(ArmyOf(Computer), U("undead", "Mummy", 10), U("orcs", "Efreet"));
        // The human army becomes its first unit plus a wyvern rider, who stands at (6, 16) once
        // the battle opens.
        Fight(Set(ArmyOf(Arena.Human), ArmyOf(Arena.Human).GetUnit(0), U("dwarfs", "WyvernRider")));
        BattleUnitController mummies = Unit(Computer, 0), efreet = Unit(Computer, 1);
        Place(mummies, 6, 15);
        Order(5, 15, 6, 15);
        // The hero's attack takes the ten mummies to 92 lives, and the rider's attack then takes
        // them to 52.
        Assert.Equal(92, Lives(mummies));
        Order(6, 16, 6, 15);
        Assert.Equal(52, Lives(mummies));
        // The mummies leave (6, 15) for (12, 1), so the efreet can be placed and killed there,
        // next to the human units.
        Place(mummies, 12, 1);
        // A dead efreet's electric aura hurts nobody.
        Place(efreet, 6, 15);
        efreet.Damage(100);
        int[] lives = { Lives(Unit(Arena.Human, 0)), Lives(Unit(Arena.Human, 1)) };
        EndTurn();
        // Across the turn change the mummies go from 52 to 55 lives, and the human units' lives
        // stay as they were before the end of the turn.
        Assert.Equal(55, Lives(mummies));
        Assert.Equal(lives, new[] { Lives(Unit(Arena.Human, 0)), Lives(Unit(Arena.Human, 1)) });
    }

    [Fact]
    public void EachPhoenixRisesTwoRoundsAfterItsDeath()
    {
        Arena.Start();
        Set(ArmyOf(Computer), U("elves", "Phoenix"), U("elves", "Phoenix"), U("undead", "Mummy"));
        Fight();
        BattleUnitController first = Unit(Computer, 0), second = Unit(Computer, 1);
        // The mummy is moved to (12, 1), away from the fight, so it stays alive and the battle
        // goes on while the phoenixes are dead.
        Place(Unit(Computer, 2), 12, 1);
        Place(first, 6, 15);
        Place(second, 7, 16);
        // Each phoenix has 39 lives taken, so a single order kills it.
        first.GetUnitStats().Damage(39);
        second.GetUnitStats().Damage(39);
        Order(5, 15, 6, 15);
        Order(6, 16, 7, 16);
        EndTurn();
        // One round after their deaths both phoenixes are still dead; after the next round both
        // are alive.
        Assert.True(first.IsDead() && second.IsDead());
        EndTurn();
        Assert.False(first.IsDead() || second.IsDead());
    }

    [Fact]
    public void ADeadUnitLeavesItsHexToItsCorpse()
    {
        Arena.Start();
        Fight();
        BattleUnitController mummies = Unit(Computer, 1);
        // With a stack of one, the wolves' attack kills the mummy.
        mummies.GetUnitStats()._count = 1;
        Place(mummies, 6, 15);
        Order(6, 16, 6, 15);
        Assert.True(mummies.IsDead());
        Assert.Null(Hex(6, 15).OccupiedBy);
        // The dead mummy no longer occupies the hex but lies there as its top corpse, with its
        // collider off. The battle goes on, since the computer still has units.
        Assert.Same(mummies, ((BattleHexagonController)Hex(6, 15)).GetTopCorpse());
        Assert.False(mummies.GetCollider().enabled);
        Assert.Same(B, Arena.Game._ui);
    }

    [Fact]
    public void TheLastEnemysDeathWinsTheBattleAndItsReward()
    {
        Arena.Start();
        ArmyController enemy = ArmyOf(Computer);
        // Lucius gets two artifacts and 29 lives taken, and becomes the computer's only unit, so
        // one attack ends the battle and the artifacts become the reward.
        HeroStats lucius = (HeroStats)enemy.GetUnit(0);
        lucius.AddArtifact(ConfigStatsProvider.GetArtifact("Iron Shield"));
        lucius.AddArtifact(ConfigStatsProvider.GetArtifact("Steel Sword"));
        lucius.Damage(29);
        Set(enemy, lucius);
        int gold = Arena.Human.GetGold();
        Arena.UI.WantToBattle(enemy, ArmyOf(Arena.Human), null);
        // With no hex passed to WantToBattle, the preview offers no retreat, unlike the walk in
        // the first test.
        Assert.False(Arena.Top<BattleWindow>()._retreatButton.gameObject.activeSelf);
        Arena.Top<BattleWindow>().OnManual();
        Engine.Step(20);
        Place(Unit(Computer, 0), 6, 15);
        Order(6, 16, 6, 15);
        // The frames let the victory close the battle and bring back the world UI.
        Engine.Step(30);
        Assert.Same(Arena.UI, Arena.Game._ui);
        BattleVictoryWindow window = Arena.Top<BattleVictoryWindow>();
        // The victory gives 50 gold and 20 experience. Its two reward slots are the two artifacts,
        // which the human hero now carries.
        Assert.Equal(new[] { "50", "20" }, new[] { window._gold.text, window._experience.text });
        Assert.Equal(2, window._rewardSlots.childCount);
        Assert.Equal(gold + 50, Arena.Human.GetGold());
        var krotos = (HeroStats)ArmyOf(Arena.Human).GetUnit(0);
        Assert.Equal(new[] { 20, 2 }, new[] { krotos.GetExperience(), krotos.GetArtifacts().Count });
        Assert.Equal(4, Computer._hero.Defense());
        Assert.Equal(0, Computer._armies.childCount);
        Assert.Equal(0, Arena.Human._battleUnits.childCount);
    }

    [Fact]
    public void LosingTheLastUnitLosesTheBattleAndTheArmy()
    {
        Arena.Start();
        Fight(Set(ArmyOf(Arena.Human), U("elves", "Wolf")));
        // The human's only unit, a single wolf, is placed at (5, 6), and the computer gets the
        // next turn to kill it.
        Place(Unit(Arena.Human, 0), 5, 6);
        EndTurn();
        Engine.Step(30);
        Assert.Same(Arena.UI, Arena.Game._ui);
        Assert.NotNull(Arena.Top<BattleDefeatWindow>());
        Assert.Equal(1, Arena.Human._armies.childCount);
    }

    // The human army attacks the computer's army standing in its palisaded town.
    static void Siege(bool byHand)
    {
        Arena.Start();
        // The computer's army is moved onto its first town's hex, so the attack becomes a siege.
        ArmyOf(Computer).SetField(Computer._towns.GetChild(0).GetComponent<TownController>().Hex.gameObject);
        Arena.UI.WantToBattle(ArmyOf(Arena.Human), ArmyOf(Computer), null);
        if (byHand)
            Arena.Top<BattleWindow>().OnManual();
        else
            Arena.Top<BattleWindow>().OnAutomatic();
        Engine.Step(1);
    }

    [Fact]
    public void AutoResolvingMidBattleEndsItAsThePreviewWindowWould()
    {
        // Arena.Start seeds Random with 1 on each call, so the automatic siege and the one
        // finished by hand begin from the same state and can be compared.
        Siege(false);
        string expected = string.Join(",", ArmyOf(Arena.Human).GetUnits().Where(u => u != null).Select(u => u._desc.GetTotalLives()));
        Siege(true);
        // AutoFinish asks for confirmation; after yes, the rest of the battle is resolved
        // automatically.
        B.AutoFinish();
        Arena.Top<YesNoWindow>().OnYes();
        Engine.Step(30);
        Assert.Same(Arena.UI, Arena.Game._ui);
        Assert.Equal(expected, string.Join(",", ArmyOf(Arena.Human).GetUnits().Where(u => u != null).Select(u => u._desc.GetTotalLives())));
    }

    [Fact]
    public void ASiegeHasWallsTowersAndAGateOnlyItsOwnerPasses()
    {
        Siege(true);
        WaitTurn();
        Assert.Equal(new[] { "towerPrefab", "wallPrefab" }, Computer._fortification.Cast<Transform>().Select(t => t.name).Distinct().Order());
        BattleUnitController gate = Computer._battleUnits.GetComponentInChildren<FortificationController>();
        BattleUnitController wolves = Unit(Arena.Human, 1), mummies = Unit(Computer, 2);
        // The gate stands on (7, 12). The human's wolves cannot pass it and the computer's mummies
        // can, while the wall on (6, 12) blocks even the mummies.
        Assert.Same(gate, Hex(7, 12).OccupiedBy);
        Assert.False(Hex(7, 12).CanPassThrough(wolves));
        Assert.True(Hex(7, 12).CanPassThrough(mummies));
        Assert.False(Hex(6, 12).CanPassThrough(mummies));
        // The walls close the row from edge to edge: no way round them, only through a tower.
        Place(wolves, 0, 11);
        // A path from (0, 11) to (0, 13) must lead through the tower hex (3, 12).
        Assert.Contains(Hex(3, 12).gameObject, B._playground.FindPath(wolves, Hex(0, 13).gameObject, Path.PathType.MOVE)._path);
        Place(wolves, 7, 11);
        // The wolves attack the gate from (7, 11), leaving it 30 lives.
        Order(7, 11, 7, 12);
        Assert.Equal(30, gate.GetLives());
        // The tower hex gives a range bonus of 3.
        Assert.Equal(3, ((BattleHexagonController)Hex(3, 12)).GetRangeBonus());
    }
}

/*
 * World-map play, driven through the Arena helper. Each test starts a map with Arena.Start, either
 * the default map or a Demo built from substituted XML fragments. It then acts through taps, walks
 * between hex coordinates and the handlers of the windows that open, and asserts on positions,
 * owners, gold, moves and the active scene. Every test ends by asserting that Arena.Errors is
 * empty. WorldRuleTests holds the fog and water check.
 */
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void ClickSelectsArmyAndTwoClicksMoveIt()
    {
        Arena.Start();
        Arena.Tap(3, 3);
        ArmyController army = Arena.Army(3, 3);
        Assert.Equal(army, Arena.UI.SelectedUnit());
        // A walk of two hexes from (3,3) to (5,3) costs two moves and leaves the starting hex
        // unoccupied.
        Arena.Walk(3, 3, 5, 3);
        Assert.Equal(Arena.Hex(5, 3), army.Hex);
        Assert.Null(Arena.Hex(3, 3).OccupiedBy);
        Assert.Equal(army.GetMaxMoves() - 2, army.Moves);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void CapturingTownMineAndPlacesChangesOwner()
    {
        Arena.Start();
        // Taking the mine on (7,1) gives the human 50 gold of mine income.
        Arena.Walk(8, 3, 7, 1);
        Assert.Equal(Arena.Human, Arena.Hex(7, 1).BasedBy.GetComponent<MineController>().GetOwner());
        Assert.Equal(50, Arena.Human.IncomeMines(ResourceType.GOLD));
        int towns = Arena.Human.IncomeCities(ResourceType.GOLD);
        // Taking the windmill on (8,1) raises town gold income by 15 percent. The int cast
        // truncates, so the expected value is the product rounded down.
        Arena.Walk(7, 1, 8, 1);
        Assert.Equal((int)(towns * 1.15f), Arena.Human.IncomeCities(ResourceType.GOLD));
        Assert.Equal(Arena.Human, Arena.Hex(8, 1).BasedBy.GetComponent<WindMillController>().GetOwner());
        Arena.Walk(3, 3, 3, 5);
        TownController town = Arena.Hex(3, 5).BasedBy.GetComponent<TownController>();
        Assert.Equal(Arena.Human, town.GetOwner());
        // A captured town is reparented under the human's _towns.
        Assert.Equal(Arena.Human._towns, town.transform.parent);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ResourcesArePickedUp()
    {
        // Without an amount in the map, as placed in the map editor, a pile carries its prefab's.
        Arena.Start(Arena.Demo(null, " gold=\"200\"", "", " gold=\"100\"", ""));
        PlayerController human = Arena.Human;
        // The pile on (1,3) grants a spell. The window names it, and that name must appear among
        // the human's spells.
        Arena.Walk(3, 3, 1, 3);
        string spell = Arena.Top<ResourceWindow>()._text.text;
        Arena.Top<ResourceWindow>().OnContinue();
        Assert.Contains(human.GetSpells(), s => s.GetLocalizedName() == spell);
        int gold = human.GetGold();
        Arena.Walk(1, 3, 2, 4);
        Assert.Equal(gold + 200, human.GetGold());
        // The pile on (2,4) adds 200 gold. The step to (2,5) adds 100 more gold and one artifact
        // for the hero.
        ArmyController army = Arena.Walk(2, 4, 2, 5);
        Arena.Continue();
        Assert.Single(((HeroStats)army.GetHero()).GetArtifacts());
        Assert.Equal(gold + 300, human.GetGold());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void WellRestoresMovesAndChapelHealsOncePerRound()
    {
        Arena.Start();
        // Reaching the well on (5,2) restores the army to its maximum moves.
        ArmyController army = Arena.Walk(3, 3, 5, 2);
        Assert.Equal(army.GetMaxMoves(), army.Moves);
        // The unit in slot 1 is damaged so the chapel's healing can be measured. Walking onto the
        // chapel on (2,2) heals it fully.
        UnitStats wolf = army.GetUnit(1);
        wolf.Damage(3);
        Arena.Walk(5, 2, 2, 2);
        Assert.Equal(wolf.GetMaxLives(), wolf.GetLives());
        wolf.Damage(3);
        // A second visit in the same round leaves it hurt and shows a title message. After the
        // turn ends, a tap on the chapel heals it again.
        Arena.Tap(2, 2);
        Assert.True(wolf.GetLives() < wolf.GetMaxLives());
        Assert.NotEmpty(Object.FindObjectOfType<WorldTitleManager>().GetComponentsInChildren<Titles.Message>());
        Arena.EndTurn();
        wolf.Damage(3);
        Arena.Tap(2, 2);
        Assert.Equal(wolf.GetMaxLives(), wolf.GetLives());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void RuinsAreExploredThroughBattle()
    {
        Arena.Start();
        int gold = Arena.Human.GetGold();
        // The ruins on (4,1) lead through an exploration window to an automatic battle. The hero
        // gains at least 500 gold and one artifact.
        ArmyController army = Arena.Walk(3, 3, 4, 1);
        Arena.Top<ExplorationWindow>().OnContinue();
        Engine.Step(1);
        Arena.Top<BattleWindow>().OnAutomatic();
        Engine.Step(1);
        Assert.True(Arena.Human.GetGold() >= gold + 500);
        Assert.Single(((HeroStats)army.GetHero()).GetArtifacts());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ShipIsBoardedSailedAndLeft()
    {
        Arena.Start();
        // After boarding at (10,2), the army has 12 moves. Sailing to (11,1) takes the ship along,
        // leaving (10,2) with no base.
        ArmyController army = Arena.Walk(8, 3, 10, 2);
        Assert.Equal(12, army.Moves);
        Arena.Walk(10, 2, 11, 1);
        Assert.Equal(Arena.Hex(11, 1), army.Hex);
        Assert.False(Arena.Hex(10, 2).BasedBy);
        string save = Application.persistentDataPath + "/ship.dat";
        // Saves and reloads the game. The army still stands on (11,1) with 10 moves, then lands on
        // (10,3) and leaves the ship on (11,2).
        Arena.Game.SaveGame(save);
        Arena.Start(XmlHelper.LoadXmlFromFile(save));
        army = Arena.Army(11, 1);
        Assert.Equal(12 - 2, army.Moves);
        Arena.Walk(11, 1, 10, 3);
        Assert.Equal(Arena.Hex(10, 3), army.Hex);
        Assert.NotNull(Arena.Hex(11, 2).BasedBy as ShipController);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ShipyardSellsShipThatArmyBoardsAndRefusesShortGold()
    {
        Arena.Start(Arena.Demo(null, "<places>", "<places><place name='shipyardPrefab' x='10' y='3' rotation='240'/>"));
        ArmyController army = Arena.Walk(8, 3, 10, 3);
        ShipyardWindow window = Arena.Top<ShipyardWindow>();
        // Sets gold to exactly 50 by adding the difference. The purchase fails with the shortage
        // effect and no ship appears. With 150 gold, the purchase leaves 50.
        Arena.Human.AddGold(50 - Arena.Human.GetGold());
        window.OnPurchase();
        Assert.NotNull(window.GetComponentInChildren<FX.InsufficientResourcesEffect>());
        Assert.Null(Arena.Hex(11, 2).BasedBy);
        Arena.Human.AddGold(100);
        window.OnPurchase();
        Assert.Equal(50, Arena.Human.GetGold());
        Arena.Walk(10, 3, 11, 2);
        Assert.Equal(Arena.Hex(11, 2), army.Hex);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void BlackMarketSellsArtifactToHero()
    {
        Arena.Start();
        int gold = Arena.Human.GetGold();
        ArmyController army = Arena.Walk(3, 3, 3, 1);
        // Picking the market's artifact and buying it through the hint gives the hero one artifact
        // and less gold.
        Arena.Top<BlackMarketWindow>().GetComponentInChildren<Modal.ArtifactItem>().OnClick();
        Arena.Top<Modal.BuyableHintModal>().OnBuy();
        Assert.Single(((HeroStats)army.GetHero()).GetArtifacts());
        Assert.True(Arena.Human.GetGold() < gold);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void InfoWindowsShowEnemyArmyPlaceUnitAndIncome()
    {
        Arena.Start();
        // Tapping the enemy army on (10,6) opens its property window. Tapping the place on (5,2)
        // opens the place window.
        Arena.Tap(10, 6);
        Assert.NotNull(Arena.Top<ArmyPropertyWindow>());
        Arena.Top<ArmyPropertyWindow>().OnClose();
        Arena.Tap(5, 2, true);
        Assert.NotNull(Arena.Top<PlaceWindow>());
        Arena.Continue();
        var resources = Object.FindObjectOfType<WorldResourcesPanel>();
        resources.transform.Find("goldIncomeButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // The income button shows the human's gold income prefixed with "+".
        Assert.Equal("+" + Arena.Human.Income(ResourceType.GOLD), resources._goldIncomeObject.transform.Find("sum").GetComponent<UnityEngine.UI.Text>().text);
        Transform items = Object.FindObjectOfType<KingdomPanelController>().transform.Find("armyItems/layout");
        Animator kingdom = items.parent.parent.GetComponent<Animator>();
        // The check passes when the kingdom panel has no animator or is not in the Hidden state.
        Assert.False(kingdom && kingdom.GetCurrentAnimatorStateInfo(0).IsName("Hidden")); // it is on screen
        Assert.Equal(2, items.childCount);
        // Clicking the second of the two army items selects the army on (8,3). Holding the first
        // army item for 10 frames opens the army stats.
        items.GetChild(1).GetComponent<KingdomPanel.ArmyItemController>().OnPointerClick(null);
        Assert.Equal(Arena.Army(8, 3), Arena.UI.SelectedUnit());
        TownArmyTests.Item(0).OnPointerDown(null);
        Engine.Step(10);
        Assert.True(Object.FindObjectOfType<ArmyStatsController>());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void UnitStatsOpenAgainAndListTheHerosArtifactOnce()
    {
        Arena.Start();
        ((HeroStats)Arena.Army(3, 3).GetHero()).AddArtifact(ConfigStatsProvider.GetArtifact("Steel Sword"));
        Arena.Tap(3, 3);
        var panel = TownArmyTests.Panel;
        panel.OnShowExtendedInfo();
        UnitStatsWindow window = Object.FindObjectOfType<UnitStatsWindow>();
        window.Close();
        // Closing the stats window makes the formation control usable again.
        Assert.True(panel._formation.interactable);
        panel.OnShowExtendedInfo();
        // Taps slot 1 and then slot 0. The checks read the window object found at the first
        // opening, which shows the hero Krotos with exactly one artifact.
        foreach (int slot in new[] { 1, 0 })
            TownArmyTests.TapItem(slot);
        Assert.Equal("Krotos", window._mainText.text);
        Assert.Single(window._artifacts.GetComponentsInChildren<Modal.ArtifactItem>());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void EndTurnLetsComputerMoveAndPaysIncome()
    {
        Arena.Start();
        // Out of the computer's reach, so no battle pays gold.
        Arena.Walk(8, 3, 4, 3);
        int gold = Arena.Human.GetGold();
        ArmyController computer = Arena.Army(10, 6);
        // Ending the turn moves to round 2 with the human to play again. The computer's army has
        // left (10,6), the human is paid one round of gold income, and an autosave is written.
        Arena.EndTurn();
        Assert.Equal(2, Arena.UI.GetRound());
        Assert.Equal(Arena.Human, Arena.UI.CurrentPlayer());
        Assert.NotEqual(Arena.Hex(10, 6), computer.Hex);
        Assert.Equal(gold + Arena.Human.Income(ResourceType.GOLD), Arena.Human.GetGold());
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/Singleplayer/autosave.dat"));
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void SavedGameLoadsBack()
    {
        Arena.Start();
        Arena.Walk(3, 3, 5, 3);
        var menu = Arena.UI.transform.Find("gameMenu").GetComponent<GameMenuController>();
        menu.Show();
        // Selecting slot index 1 in the menu's table makes the save go to slot1.dat. The reload
        // then shows the hero's army on (5,3) with two moves spent and 1000 gold.
        menu._table.SelectItem(1);
        menu.OnSave();
        string path = Application.persistentDataPath + "/Singleplayer/slot1.dat";
        Arena.Start(XmlHelper.LoadXmlFromFile(path));
        ArmyController army = Arena.Army(5, 3);
        Assert.True(army.HasHero());
        Assert.Equal(army.GetMaxMoves() - 2, army.Moves);
        Assert.Equal(1000, Arena.Human.GetGold());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void TakingTheLastEnemyTownWinsTheGame()
    {
        Arena.Start();
        // Removes the enemy's army before the human walks in, so the walks meet no defender.
        Arena.Army(10, 6).Destroy();
        Arena.Walk(8, 3, 9, 1);
        Arena.Walk(10, 7, 11, 7);
        Arena.Top<VictoryWindow>().Close();
        Assert.Equal("mainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void LosingTheLastArmyLosesTheGame()
    {
        Arena.Start();
        // The human loses the army on (3,3) and the town on (1,6). The remaining army attacks
        // (10,6), and the automatic battle ends the game in the main menu.
        Arena.Army(3, 3).Destroy();
        Arena.Hex(1, 6).BasedBy.GetComponent<TownController>().SetOwner(Arena.Game._players.Player(1));
        Arena.Walk(8, 3, 10, 6);
        Arena.Top<BattleWindow>().OnAutomatic();
        Arena.Continue();
        Assert.Equal("mainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void PlayerWithoutTownIsWarnedOfExile()
    {
        Arena.Start();
        Arena.Hex(1, 6).BasedBy.GetComponent<TownController>().SetOwner(Arena.Game._players.Player(1));
        // With the only town given away, the text returned by EndTurn contains "Exile".
        Assert.Contains("Exile", Arena.EndTurn());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void DragPansCameraAndNewsTitleMovesIt()
    {
        Arena.Start();
        CameraController camera = CameraController.GetCamera();
        Vector3 start = camera.GetPosition();
        var input = Arena.Game._inputController;
        // Dragging the pointer 100 pixels to the right lowers the camera's x.
        input.OnBeginDrag(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(100, 100) });
        input.OnDrag(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(200, 100) });
        Assert.True(camera.GetPosition().x < start.x);
        Arena.Human.AddNews("news", null, Arena.Army(8, 3).transform);
        Transform titles = Object.FindObjectOfType<WorldTitleManager>().transform;
        var title = titles.GetChild(titles.childCount - 1).GetComponent<Titles.Message>();
        // Clicking the news title added for the army on (8,3) pans the camera, within 20 frames,
        // to that army's x to three decimals.
        title.OnPointerClick(null);
        Engine.Step(20);
        Assert.Equal(Arena.Army(8, 3).transform.position.x, camera.GetPosition().x, 3);
        Assert.Empty(Arena.Errors);
    }
}

public class WorldRuleTests
{
    [Fact]
    public void FogAndWaterStopPlanningAndWalkingRevealsFog()
    {
        Arena.Start();
        // After the army on (8,3) is selected, taps on the fogged (11,7) and the water hex (10,1)
        // plan no target.
        Arena.Tap(8, 3);
        Arena.Tap(11, 7);
        Arena.Tap(10, 1);
        Assert.Null(Arena.UI.GetAbilityTarget());
        Assert.False(Arena.Hex(11, 7).IsVisible(Arena.Human));
        // The walk to (10,3) makes (11,7) visible to the human.
        Arena.Walk(8, 3, 10, 3);
        Assert.True(Arena.Hex(11, 7).IsVisible(Arena.Human));
        Assert.Empty(Arena.Errors);
    }
}

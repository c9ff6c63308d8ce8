// The tutorial: from its menu entry through its steps, the scripted opponent, to its end.
using Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests
{
    static TutorialModal Guide => Arena.Top<TutorialModal>();
    static FocusTarget Focus => Guide.GetComponentInChildren<FocusTarget>();
    static string Text => Guide ? Guide._mainText.text : null;
    /// <summary>
    /// The player at index 1 is the opponent. The first test checks that it is a TutorialPlayer.
    /// </summary>
    static PlayerController Computer => Arena.Game._players.Player(1);

    // Does what the step asks: a click on its target (the centre, or the pointer at a button).
    static void Next()
    {
        // If the focus target has a child, its first child is clicked; otherwise the target itself
        // is clicked.
        MenuTests.Click(Focus.transform.childCount > 0 ? Focus.transform.GetChild(0) : Focus.transform);
    }

    static void Start()
    {
        // Loads the tutorial map straight into the arena, skipping the menu path that the first
        // test covers.
        Arena.Start(XmlHelper.LoadXml("maps/tutorial"), GameType.Tutorial);
    }

    // The opening steps, the walk to the town and the end-turn pointer: the opponent attacks.
    static BattleWindow ToBattle()
    {
        Start();
        // The three clicks pass the welcome, the army selection and the town prompt. The walk from
        // (0,2) to (6,2) then takes the town, and the next two clicks pass the town message and
        // press end turn.
        Next(); Next(); Next();
        Arena.Walk(0, 2, 6, 2);
        Next();
        Next();
        // Waits at most 300 frames. If no battle window appears, the method returns null and the
        // caller fails on it instead of looping forever.
        for (int i = 0; i < 300 && !Arena.Top<BattleWindow>(); i++)
            Engine.Step(1);
        return Arena.Top<BattleWindow>();
    }

    [Fact]
    public void TheMenuEntryStartsTheTutorialMapAtItsFirstStep()
    {
        MenuTests.Menu();
        // The flag is switched on before the tutorial starts, so the assertion below shows that
        // starting the tutorial turns simultaneous turns off.
        GameConfiguration._simultaneousTurns = true;
        MenuTests.Click("pages/mainPage/buttons/singlePage");
        MenuTests.Click("pages/singlePage/buttons/tutorialPage");
        // Waits up to 200 frames for the game object to exist, then one more frame so its
        // components are in place before they are checked.
        for (int i = 0; i < 200 && !Arena.Game; i++)
            Engine.Step(1);
        Engine.Step(1);
        Assert.Equal(GameType.Tutorial, GameConfiguration._gameType);
        Assert.False(GameConfiguration._simultaneousTurns);
        Assert.IsType<TutorialPlayer>(Computer);
        Assert.NotNull(Arena.Game.GetComponent<TutorialController>());
        Arena.Continue();
        Assert.Equal("Welcome, lord! This is your hero and his army. Tap to go on.", Text);

        // The in-game menu's save is restricted in the tutorial: a hint, and no save file.
        var menu = Arena.UI.transform.Find("gameMenu");
        // Activates the game menu directly rather than through its button.
        menu.gameObject.SetActive(true);
        MenuTests.Click(menu.Find("save"));
        Assert.NotNull(Arena.Top<Modal.SimpleHint>());
        // No file whose name starts with "slot" may exist anywhere under persistentDataPath.
        Assert.Empty(System.IO.Directory.GetFiles(Application.persistentDataPath, "slot*", System.IO.SearchOption.AllDirectories));
    }

    [Fact]
    public void StepsAdvanceOnWhatThePlayerIsAskedAndWaitWhileOtherThingsAreDone()
    {
        Start();
        Next();
        Assert.IsType<FocusTargetSelect>(Focus);
        // Clicking the input blocker outside the target must not advance the step: the focus stays
        // a selection and no unit gets selected.
        MenuTests.Click(Object.FindObjectOfType<ModalsInputBlocker>());
        Assert.IsType<FocusTargetSelect>(Focus);
        Assert.Null(Arena.UI.SelectedUnit());
        Next();
        Assert.Same(Arena.Army(0, 2), Arena.UI.SelectedUnit());
        Assert.Equal("Take this town: tap it to plan the way, tap it again to go.", Text);
        Next();
        Assert.Null(Guide);
        // The town is reached in two legs. The guide stays hidden after the first leg, which shows
        // that the step waits for the town itself.
        Arena.Walk(0, 2, 5, 2);
        Assert.Null(Guide);
        Arena.Walk(5, 2, 6, 2);
        Assert.Equal("The town is yours and pays gold every day. Tap it to see what it offers.", Text);
        Next();
        Assert.IsType<FocusTargetUiElement>(Focus);
        Assert.Equal("Your army has no moves left. End the turn.", Text);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void TheOpponentAttacksOnlyOnceTheHumanHoldsATownAndTheBattleShowsItsSteps()
    {
        Start();
        Next(); Next(); Next();
        // The turn ends before any town is held. The computer's army 1 must still be on (9,4), so
        // it has not attacked.
        Arena.EndTurn();
        Assert.Equal(Arena.Hex(9, 4), BattleTests.ArmyOf(Computer, 1).Hex);

        BattleWindow window = ToBattle();
        Assert.Same(Computer, window._adapter.GetArmy().GetOwner());
        // Chooses a manual battle and lets 20 frames pass so that the battle's first step can
        // show.
        window.OnManual();
        Engine.Step(20);
        Assert.Equal("The battle begins. Your units take turns; tap a field to move or an enemy to attack.", Text);
        Next();
        Assert.IsType<FocusTargetUiElement>(Focus);
        Next();
        Assert.Null(Guide);
        // The spellbook step opens the book on the spell the player knows.
        var book = Arena.Game._battleUI.GetComponentInChildren<SpellBookController>();
        Assert.Equal("Magic Arrow", Assert.Single(book.GetComponentsInChildren<SpellBook.SpellItem>())._name.text);
        // Selecting the human's second battle unit brings up the info step. The click after it
        // opens the unit stats, which show Wolf.
        Arena.Game._battleUI.SelectUnit(Arena.Human._battleUnits.GetChild(1).gameObject);
        Engine.Step(1);
        Assert.IsType<FocusTargetInfo>(Focus);
        Next();
        Assert.Equal("Wolf", Arena.Top<UnitStatsWindow>()._mainText.text);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void AfterTheBattleTakingTheEnemyTownEndsTheTutorialInTheMenu()
    {
        ToBattle().OnManual();
        Engine.Step(20);
        Next(); Next();
        // Finishes the battle automatically, confirms with yes, and lets 30 frames pass before the
        // victory message is read.
        Arena.Game._battleUI.AutoFinish();
        Arena.Top<YesNoWindow>().OnYes();
        Engine.Step(30);
        Assert.Contains("Victory! Now march on the enemy town.", Arena.Read());
        Arena.Walk(6, 2, 9, 2);
        Assert.Equal("You stand in the enemy's domain. Take his town to win.", Text);
        Next();
        // Walking onto the enemy town at (11,2) starts a battle, which is fought automatically.
        // Its callback window is then closed, and the army walks on from (10,2), where it stands
        // at that point.
        Arena.Walk(9, 2, 11, 2);
        Arena.Top<BattleWindow>().OnAutomatic();
        Engine.Step(1);
        Arena.Top<CallbackWindow>().Close();
        Engine.Step(1);
        Arena.Walk(10, 2, 11, 2);
        VictoryWindow victory = Arena.Top<VictoryWindow>();
        Assert.Equal("You have finished the tutorial.", victory._mainText.text);
        victory.Close();
        Engine.Step(2);
        // Closing the victory window returns the game to the mainMenu scene.
        Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
    }
}

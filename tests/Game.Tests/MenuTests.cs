// Main menu: what the mainMenu scene does, driven by clicks on the objects its builder makes.
using System.IO;
using System.Linq;
using System.Xml;
using MainMenu;
using Modal;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The scene's first root object is taken as the canvas, so every lookup below assumes the menu
    /// scene lists its canvas first among its roots.
    /// </summary>
    static GameObject Canvas => SceneManager.GetActiveScene().GetRootGameObjects()[0];

    // The menu fresh, in a new persistent folder; a null profile is the first start.
    internal static MenuController Menu(string profile = "Ann")
    {
        // Boot points the persistent folder at a new temporary directory, so no profile, language
        // choice or save from another test is visible; the profile is set only after that, which
        // is why passing null leaves the profile window to appear.
        Scene.Boot();
        if (profile != null) GameConfiguration.SetPlayerProfile(profile);
        SceneManager.LoadScene("mainMenu");
        // One engine step runs the freshly loaded scene before the controller is looked up.
        Engine.Step(1);
        return Find<MenuController>();
    }

    /// <summary>
    /// Unity's GetComponentsInChildren without the includeInactive flag skips inactive objects, so
    /// a hidden or destroyed window gives null here, and the tests rely on that to assert that a
    /// window closed.
    /// </summary>
    static T Find<T>() where T : Component => Canvas.GetComponentsInChildren<T>().FirstOrDefault();

    /// <summary>
    /// Transform.Find takes a slash-separated path below the canvas, also reaches inactive
    /// children, and returns null when any step of the path is missing.
    /// </summary>
    static Transform At(string path) => Canvas.transform.Find(path);

    // Pressed and released like the player does it, at the object's place.
    internal static void Click(Component c, int frames = 1)
    {
        // The event data and the mouse position both use the object's world position, so handlers
        // that read either one see the press on the object.
        var data = new PointerEventData { position = c.transform.position };
        Input.mousePosition = c.transform.position;
        // ExecuteHierarchy delivers the press to the object or to its nearest ancestor that has a
        // handler, and returns the object that handled it, or null if none did.
        GameObject down = ExecuteEvents.ExecuteHierarchy(c.gameObject, data, ExecuteEvents.pointerDownHandler);
        // The frames between press and release set how long the press lasts; the rename step
        // further down holds it for 8 frames.
        Engine.Step(frames);
        // The release goes to whichever object took the press, falling back to the clicked object
        // when nothing handled the press.
        ExecuteEvents.ExecuteHierarchy(down ?? c.gameObject, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(c.gameObject, data, ExecuteEvents.pointerClickHandler);
        // A closing step lets whatever the click opened or closed take effect before the caller
        // asserts.
        Engine.Step(1);
    }

    /// <summary>
    /// A wrong path makes At return null, so the click fails rather than hitting some other object.
    /// </summary>
    internal static void Click(string path) => Click(At(path));

    [Fact]
    public void FirstStartShowsOneAdaptedPageAndAsksForTheProfileKeptAcrossStarts()
    {
        var menu = Menu(null);
        // Among the page children only the main page may be active on the first start.
        Assert.Equal(new[] { "mainPage" }, menu._pages.Cast<Transform>().Where(p => p.gameObject.activeSelf).Select(p => p.name));
        Assert.Equal(new Vector2(1920, 1080), ((RectTransform)menu._actualPage.transform).sizeDelta);
        var window = Find<ProfileWindow>();
        // A first press on continue while the name field is still empty must leave the button
        // disabled.
        Click(window._continueButton);
        Assert.False(window._continueButton.interactable);
        window._inputField.text = "Ann";
        // The step lets the window react to the new text before continue is pressed again.
        Engine.Step(1);
        Click(window._continueButton);
        Assert.Null(Find<ProfileWindow>());
        // Reloading the scene without Boot keeps the same persistent folder, so the stored profile
        // must suppress the window and fill in the name.
        SceneManager.LoadScene("mainMenu");
        Engine.Step(1);
        Assert.Null(Find<ProfileWindow>());
        Assert.Equal("Ann", Find<MainPage>()._profileName.text);
    }

    [Fact]
    public void LanguageChoiceChangesEveryLocalizedText()
    {
        Menu(null);
        Engine.Step(1);
        // The texts gathered are every LocalizedText plus the "Text" child of each crossroads
        // button, and their English values are captured before the switch.
        var texts = Canvas.GetComponentsInChildren<LocalizedText>().Select(t => t.GetComponent<Text>())
            .Concat(Canvas.GetComponentsInChildren<CrossroadsButtonController>().Select(b => b.transform.Find("Text").GetComponent<Text>())).ToList();
        var english = texts.Select(t => t.text).ToList();
        try
        {
            Click(Find<ProfileWindow>()._selectionLanguage.Find("CZ"));
            // Zip pairs each text with its English value; every one of them must have changed
            // after Czech is picked.
            Assert.All(texts.Zip(english), p => Assert.NotEqual(p.Second, p.First.text));
            Assert.Equal("Hra jednoho hráče", At("pages/mainPage/buttons/singlePage/Text").GetComponent<Text>().text);
        }
        finally { Localization.ChangeLanguage(Language.EN); }
    }

    [Fact]
    public void LanguageIsKeptWithTheProfileAndTheNameStepsFlagLeadsBackToIt()
    {
        Menu(null);
        var window = Find<ProfileWindow>();
        // The language is picked before the name step, so it has to be stored together with the
        // profile.
        Click(window._selectionLanguage.Find("CZ"));
        Click(window._continueButton);
        window._inputField.text = "Ann";
        Engine.Step(1);
        Click(window._continueButton);
        // The global language is forced back to English before the reload, so the Czech caption
        // after reloading can only come from the profile.
        Localization.ChangeLanguage(Language.EN);
        SceneManager.LoadScene("mainMenu");
        Engine.Step(1);
        Assert.Equal("Hra jednoho hráče", At("pages/mainPage/buttons/singlePage/Text").GetComponent<Text>().text);
        Click("pages/mainPage/editProfile");
        // The "localization" item of the name step's selection leads back to the language step.
        Click(Find<ProfileWindow>()._selectionName.Find("localization"));
        Assert.True(Find<ProfileWindow>()._selectionLanguage.gameObject.activeSelf);
        Click(Find<ProfileWindow>()._selectionLanguage.Find("EN"));
        Assert.Equal("Single player", At("pages/mainPage/buttons/singlePage/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void PagesLeadOnAndBackAndQuitOnlyAfterYes()
    {
        // With the default profile there is no profile window over the pages.
        var menu = Menu();
        Click("pages/mainPage/buttons/singlePage");
        Assert.Equal("singlePage", menu._actualPage.name);
        Assert.False(At("pages/mainPage").gameObject.activeSelf);
        Click("pages/singlePage/back");
        Assert.Equal("mainPage", menu._actualPage.name);
        // Back on the main page does not quit at once; it asks first, and "no" must close the
        // question without quitting.
        Click("pages/mainPage/back");
        Assert.Equal("Do you really want to quit the game?", Find<YesNoWindow>()._mainText.text);
        Click(Find<YesNoWindow>().transform.Find("no"));
        Assert.Null(Find<YesNoWindow>());
        Click("pages/mainPage/back");
        try
        {
            Click(Find<YesNoWindow>().transform.Find("yes"));
            Assert.True(Engine.QuitRequested);
        }
        finally { Engine.QuitRequested = false; }
    }

    [Fact]
    public void FullVersionEntryAnswersWithItsHintInTheDemo()
    {
        // The demo build is the default, so the hot seat button must keep the main page and show
        // the hint instead.
        var menu = Menu();
        Click("pages/mainPage/buttons/hotSeatPage");
        Assert.Equal("mainPage", menu._actualPage.name);
        Assert.Equal("Available in the full version only", Find<SimpleHint>()._mainText.text);
        // After 20 steps the hint must have closed by itself.
        Engine.Step(20);
        Assert.Null(Find<SimpleHint>());
        // The version is static and read while the menu is built, so the menu is rebuilt after the
        // switch, and the demo version is restored in finally.
        BuildConfiguration._gameVersion = GameVersion.Full;
        try
        {
            menu = Menu();
            Click("pages/mainPage/buttons/hotSeatPage");
            Assert.Equal("hotSeatPage", menu._actualPage.name);
        }
        finally { BuildConfiguration._gameVersion = GameVersion.Demo; }
    }

    [Fact]
    public void HintClosesOnAClickOutsideAndClearingAllKeepsTheBlocker()
    {
        Menu(null);
        var flag = Find<ProfileWindow>()._selectionLanguage.Find("DE/flag");
        Click(flag);
        Assert.Equal("This language is not available yet", Find<SimpleHint>()._mainText.text);
        var modals = Find<Modals>();
        // A click on the input blocker closes only the topmost modal, the hint, while the profile
        // window under it stays.
        Click(modals._inputBlocker.transform);
        Assert.Null(Find<SimpleHint>());
        Assert.NotNull(Find<ProfileWindow>());
        Click(flag);
        // ClearModals removes every modal; after one step the blocker must be the container's only
        // child and must be inactive.
        Modals.ClearModals();
        Engine.Step(1);
        Assert.Equal(new[] { modals._inputBlocker }, modals.transform.Cast<Transform>().Select(t => t.gameObject));
        Assert.False(modals._inputBlocker.activeSelf);
    }

    /// <summary>
    /// Builds a minimal saved game with the given name and round: two named players, one alive and
    /// one dead, an independents entry with no isAlive attribute, and the map size.
    /// </summary>
    static string Save(string name, int round) =>
        $"<game name=\"{name}\" round=\"{round}\" date=\"1. 5. 2024\"><players><player name=\"Ann\" isAlive=\"True\"/>" +
        "<player name=\"Bob\" isAlive=\"False\"/><player name=\"Independents\"/></players><map width=\"28\" height=\"28\"/></game>";

    [Fact]
    public void LoadPageListsTheTypesSavesDeletesOneAfterTheQuestionAndLoadsOne()
    {
        var menu = Menu();
        // Local multiplayer is set beforehand, so the check at the end proves that loading from
        // the singleplayer page switches the type back.
        GameConfiguration._gameType = GameType.LocalMultiplayer;
        // Saves are read from the Singleplayer folder below the persistent folder.
        string dir = Application.persistentDataPath + "/Singleplayer/";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "autosave.dat", Save("auto", 7));
        File.WriteAllText(dir + "slot2_b.dat", Save("second", 3));
        Click("pages/mainPage/buttons/singlePage");
        Click("pages/singlePage/buttons/loadSingle");
        var rows = Find<LoadGameTable>()._items.Cast<Transform>().Select(r => r.GetComponent<LoadGameTableItem>()).ToList();
        // The autosave row comes first, followed by four slots; the file written for slot 2 fills
        // the third row, and the other slots read as empty.
        Assert.Equal(new[] { "Autosave", "Empty slot 1", "Second", "Empty slot 3", "Empty slot 4" }, rows.Select(r => r._textName.text));
        // Of the two non-independent players only one is alive, which the row shows as "1 / 2",
        // next to round 7 as its turn.
        Assert.Equal(new[] { "1 / 2", "7" }, new[] { rows[0]._textPlayers.text, rows[0]._textTurn.text });
        Assert.False(rows[0]._tabRemove.activeSelf);
        // Deleting asks a yes/no question first; only "yes" removes the file, and the same row
        // then turns into an empty slot.
        Click(rows[2]._tabRemove.transform);
        Assert.Equal("Delete the saved game Second?", Find<YesNoWindow>()._mainText.text);
        Click(Find<YesNoWindow>().transform.Find("yes"));
        Assert.False(File.Exists(dir + "slot2_b.dat"));
        Assert.Equal("Empty slot 2", rows[2]._textName.text);
        var page = Find<LoadGamePage>();
        Click(rows[1]);
        // Selecting an empty slot leaves the next button disabled; selecting the autosave enables
        // it.
        Assert.False(page._nextButton.interactable);
        Click(rows[0]);
        Click(page._nextButton);
        Assert.NotNull(Find<LoadingSceneWindow>());
        Assert.Equal(GameType.Singleplayer, GameConfiguration._gameType);
        // The loaded save becomes the configuration's map node, so its name attribute is the one
        // written above.
        Assert.Equal("auto", GameConfiguration._mapNode.Attributes["name"].Value);
    }

    /// <summary>
    /// Each player node is listed as "name/playerType/color", the form the scenario setup writes
    /// before starting a game.
    /// </summary>
    static string[] Players() => GameConfiguration._mapNode.SelectNodes("players/player").Cast<XmlNode>()
        .Select(p => p.Attributes["name"].Value + "/" + p.Attributes["playerType"].Value + "/" + p.Attributes["color"].Value).ToArray();

    [Fact]
    public void NewGameSetsUpTheDemoScenarioAndStartsItInTheArena()
    {
        Menu();
        Click("pages/mainPage/buttons/singlePage");
        Click("pages/singlePage/buttons/newSingle");
        var select = Find<SelectScenarioPage>();
        // The demo lists exactly one scenario.
        Assert.Equal(new[] { "Demo" }, select._table._items.Cast<Transform>().Select(i => i.GetComponent<MapTableItem>()._textName.text));
        Click(select._nextButton);
        var setup = Find<SetupScenarioPage>();
        var rows = setup._playersTable.GetComponentsInChildren<PlayerTableItem>();
        Assert.Equal(new[] { "Ann", "Computer" }, rows.Select(r => r._textName.text));
        Click(rows[0]);
        // In the demo, clicking a row's hero image opens no faction choice and shows the full
        // version hint instead.
        Click(rows[0]._heroImage);
        Assert.Null(Find<FactionSelectionModal>());
        Assert.Equal("Available in the full version only", Find<SimpleHint>()._mainText.text);
        try
        {
            // A click on the turns label switches it to simultaneous, and the star at child index
            // 3 sets Hard difficulty.
            Click(setup._turnsType);
            Click(setup._difficultyStars.GetChild(3));
            Assert.Equal("Turns: simultaneous", setup._turnsType.text);
            Assert.Equal(GameDifficulty.Hard, GameConfiguration._difficulty);
            Click(setup._nextButton);
            // The setup numbers the computer player and gives colours 0 and 1, while the
            // independents get -1.
            Assert.Equal(new[] { "Ann/Human/0", "Computer I./Computer/1", "Independents/Independents/-1" }, Players());
            Assert.NotNull(Find<LoadingSceneWindow>());
            // Loading the arena is given 60 steps.
            Engine.Step(60);
            Assert.Equal("arena", SceneManager.GetActiveScene().name);
        }
        finally
        {
            // Both settings are static and are reset even when an assert fails.
            GameConfiguration._simultaneousTurns = false;
            GameConfiguration._difficulty = GameDifficulty.Normal;
        }
    }

    [Fact]
    public void FullVersionRowsSetFactionColourHeroControlsNameAndOrder()
    {
        BuildConfiguration._gameVersion = GameVersion.Full;
        try
        {
            var menu = Menu();
            var setup = At("pages/setupScenarioPage").GetComponent<SetupScenarioPage>();
            void Open(GameType type)
            {
                // Open drives the setup page directly with a scenario built from the demo map
                // resource, skipping the selection page; each call rebuilds the rows to their
                // defaults.
                menu.ChangePage(setup, new ScenarioContent { _type = type, _file = Resources.Load<TextAsset>("maps/world/_demo").text });
                Engine.Step(1);
            }
            // Row i is the PlayerTableItem inside the table's i-th child, so after a reorder it
            // follows the row that now sits at that position.
            PlayerTableItem Row(int i) => setup._playersTable.transform.GetChild(i).GetComponentInChildren<PlayerTableItem>();
            Open(GameType.LocalMultiplayer);
            Assert.Equal(new[] { "Player I.", "Player II." }, new[] { Row(0)._textName.text, Row(1)._textName.text });
            // Switching the second row's controls renames it "Computer"; local multiplayer then
            // may not go on, but the same scenario opened as singleplayer may.
            Click(Row(1)._controls);
            Assert.Equal("Computer", Row(1)._textName.text);
            Assert.False(setup._nextButton.interactable);
            Open(GameType.Singleplayer);
            Assert.True(setup._nextButton.interactable);
            Open(GameType.LocalMultiplayer);
            Click(Row(0));
            Click(Find<FactionSelectionModal>().transform.Find("ORCS"));
            Assert.Equal("Orcs", Row(0)._faction.text);
            Click(Row(0)._heroImage);
            // Clicking the hero image after choosing a faction selects that faction's first hero
            // name.
            Assert.Equal(UnitStatsProvider.GetHeroNamesList(new Faction("orcs"))[0], Row(0).GetHero());
            Click(Row(0)._flag);
            // An 8-frame press on the row opens the name input window; "Zed" then replaces the
            // row's name.
            Click(Row(0), 8);
            Find<InputFieldWindow>()._inputField.text = "Zed";
            Click(Find<InputFieldWindow>()._continueButton);
            var data = new PointerEventData { position = Row(0).transform.position };
            var item = Row(0);
            // Dropping the first row over the second table child swaps their order, so the renamed
            // player ends up second with the colour its flag click gave it.
            item.OnBeginDrag(data);
            data.position = setup._playersTable.transform.GetChild(1).position;
            item.OnEndDrag(data);
            Click(setup._nextButton);
            Assert.Equal(new[] { "Player II./Human/1", "Zed/Human/2", "Independents/Independents/-1" }, Players());
            // The final argument makes the comparison ignore case.
            Assert.Equal("ORCS", GameConfiguration._mapNode.SelectSingleNode("players/player[2]/@faction").Value, true);
        }
        finally { BuildConfiguration._gameVersion = GameVersion.Demo; }
    }
}

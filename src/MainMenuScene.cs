/*
 * Registers Build with Engine under "mainMenu" when the runtime initialises, and Build assembles
 * the menu's object tree in code. It makes a 1920x1080-scaled Canvas holding a MenuController, a
 * "pages" container, a modals layer and a screen scaler. Page and Proxy create each page under
 * "pages" and hand it the shared menu, and Crossroads gives a page one button per target. The
 * steps depend on their order: a page must exist before another refers to it, buttons must exist
 * before Find reads them, and every page must exist before the scaler collects them.
 */
using System.Collections.Generic;
using MainMenu;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// Builds the main menu scene: the Canvas first among the roots, the menu's pages and the modals.
/// </summary>
public static class MainMenuScene
{
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        // Only hands over the builder; no object is made here.
        Engine.RegisterScene("mainMenu", Build);
    }

    static void Build()
    {
        var canvas = Node("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        var menu = Add<MenuController>("menu", canvas.transform);
        var pages = Node("pages", canvas.transform).transform;
        menu._pages = pages;

        // The main page is the only page made with no parent, so Page gives it the quit label
        // instead of back.
        var main = Page<MainPage>("mainPage", pages, menu, null, null);
        main._profileName = Label("profileName", main.transform);
        Button("editProfile", main.transform, main.OnEditProfile, "$GUI_EDIT_PROFILE");
        var single = Page<CrossroadsPage>("singlePage", pages, menu, main, "$GUI_SINGLEPLAYER");
        var hotSeat = Page<CrossroadsPage>("hotSeatPage", pages, menu, main, "$GUI_HOTSEAT");
        var select = Page<SelectScenarioPage>("selectScenarioPage", pages, menu, main, null);
        // Setup hangs under the scenario list rather than main, one level deeper in the page
        // chain.
        var setup = Page<SetupScenarioPage>("setupScenarioPage", pages, menu, select, null);
        var load = Page<LoadGamePage>("loadGamePage", pages, menu, main, null);
        Crossroads(main, new List<PageController> { single, hotSeat });
        // Single and hot-seat share one select page and one load page; their proxies differ only
        // in the GameType they carry there.
        Crossroads(single, new List<PageController> {
            Proxy("newSingle", pages, menu, "$GUI_NEW_GAME", GameType.Singleplayer, select),
            Proxy("loadSingle", pages, menu, "$GUI_LOAD_GAME", GameType.Singleplayer, load),
            Page<TutorialPage>("tutorialPage", pages, menu, single, "$GUI_TUTORIAL") });
        Crossroads(hotSeat, new List<PageController> {
            Proxy("newHotSeat", pages, menu, "$GUI_NEW_GAME", GameType.LocalMultiplayer, select),
            Proxy("loadHotSeat", pages, menu, "$GUI_LOAD_GAME", GameType.LocalMultiplayer, load) });
        // Crossroads(main) made its buttons in list order, so child 1 is the hot-seat button and
        // gets the full-version requirement; this line must stay after that call.
        main.transform.Find("buttons").GetChild(1).gameObject.AddComponent<RequirementFullVersion>();

        select._nextPage = setup;
        select._nextButton = Button("next", select.transform, select.OnClickNext, "$GUI_NEXT");
        select._labelName = Label("name", select.transform);
        select._labelSize = Label("size", select.transform);
        select._labelPlayers = Label("players", select.transform);
        select._table = Add<ScenarioTable>("table", select.transform);
        // The table and its page point at each other.
        select._table._page = select;
        select._table._items = Node("items", select._table.transform).transform;
        Button("sortByName", select.transform, select._table.SortByName, "$GUI_MAP_NAME");
        Button("sortByPlayers", select.transform, select._table.SortByPlayers, "$GUI_MAP_PLAYERS");
        Button("sortBySize", select.transform, select._table.SortBySize, "$GUI_MAP_SIZE");

        setup._rightText = Label("scenario", setup.transform);
        setup._playersTable = Add<PlayersTable>("players", setup.transform);
        // Rows stacked 60 apart, 600 wide like the player rows, so a drop finds its slot.
        for (int i = 0; i < PlayersTable.MaxPlayersCount; i++)
        {
            var slot = Node("slot" + i, setup._playersTable.transform, typeof(Image), typeof(DragAndDrop.Slot)).transform;
            // Slot 0 sits at y 90, slot 1 at 30 and slot 2 at -30, each next one 60 lower.
            slot.localPosition = new Vector3(0, 90 - 60 * i, 0);
            ((RectTransform)slot).sizeDelta = new Vector2(600, 50);
        }
        setup._turnsType = Label("Text", Button("turnsType", setup.transform, setup.ToggleTurnsType).transform);
        setup._difficultyStars = Node("difficulty", setup.transform).transform;
        for (int i = 0; i < 5; i++)
        {
            // A copy per pass, because the lambdas would otherwise share the one loop variable and
            // all pass 5 when clicked.
            int level = i;
            Button("star" + i, setup._difficultyStars, () => setup.OnChangeDifficulty(level));
        }
        setup._difficultyHint = Add<TimedHint>("difficultyHint", setup.transform);
        setup._nextButton = Button("start", setup.transform, setup.OnStartGame, "$GUI_START_GAME");

        var table = Add<LoadGameTable>("table", load.transform);
        table._loadGamePage = load;
        table._items = Node("items", table.transform).transform;
        // The bound is inclusive, so this makes SaveSlotCount + 1 rows, numbered from slot0.
        for (int i = 0; i <= SavedGamesTable.SaveSlotCount; i++)
        {
            var row = Add<LoadGameTableItem>("slot" + i, table._items);
            row.gameObject.AddComponent<Image>();
            row._table = table;
            row._tabRemove = Button("remove", row.transform, row.OnRemove, "$GUI_DELETE").gameObject;
        }
        load._table = table;
        load._nextButton = Button("next", load.transform, load.OnClickNext, "$GUI_LOAD");

        var modals = Node("modals", canvas.transform, typeof(Modals));
        Stretch(modals);
        var blocker = Node("inputBlocker", modals.transform, typeof(Image), typeof(ModalsInputBlocker));
        Stretch(blocker);
        modals.GetComponent<Modals>()._inputBlocker = blocker;

        var scaler = canvas.AddComponent<GuiScreenScaler>();
        scaler._handlers = new List<GameObject> { modals };
        // Walks the children of pages as they are now: every page and proxy made above. It must
        // therefore stay after them.
        foreach (Transform page in pages)
            scaler._handlers.Add(page.gameObject);
        // Set last, once every page is wired.
        menu._actualPage = main;
    }

    static T Page<T>(string name, Transform pages, MenuController menu, PageController parent, string key) where T : PageController
    {
        var page = Add<T>(name, pages);
        page._menu = menu;
        page._parentPage = parent;
        page._name = key;
        // This is Unity's bool test on the parent, so a null parent gets the quit label.
        Button("back", page.transform, page.OnClickBack, parent ? "$GUI_BACK" : "$GUI_QUIT_GAME");
        return page;
    }

    /// <summary>
    /// A proxy gets no parent and no back button; it carries a label key, a game type and the page
    /// it leads to.
    /// </summary>
    static ProxyPage Proxy(string name, Transform pages, MenuController menu, string key, GameType type, PageController master)
    {
        var proxy = Add<ProxyPage>(name, pages);
        proxy._menu = menu;
        proxy._name = key;
        proxy._type = type;
        proxy._master = master;
        return proxy;
    }

    /// <summary>
    /// One button a page, in the order of the page list, as CrossroadsButtonController reads its sibling index.
    /// </summary>
    static void Crossroads(CrossroadsPage page, List<PageController> targets)
    {
        page._pages = targets;
        var buttons = Node("buttons", page.transform).transform;
        foreach (var target in targets)
        {
            // Each button is named after its target's GameObject, for example "singlePage".
            var button = Node(target.name, buttons, typeof(Image), typeof(ExtendedButton), typeof(CrossroadsButtonController));
            Label("Text", button.transform);
            button.GetComponent<CrossroadsButtonController>()._page = page;
        }
    }
}

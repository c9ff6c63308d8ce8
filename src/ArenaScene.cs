/*
 * Builds the arena scene in code: a canvas with map input, world UI, battle UI, news titles and
 * modals, then the camera rig, day cycle, both maps, players and the game controller. Build
 * creates each object and then hands references between them through public fields and Wire, so
 * controllers find their parts without searching the scene. Register adds Build to Engine under
 * the name "arena". Panel, Blocker, Slots and Income build the sub-parts that repeat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;
using static Prefabs;

/// <summary>
/// Builds the arena scene: the Canvas first among the roots (map input, world UI, battle UI, news
/// titles, modals), then the camera rig, the day time, both maps, the players and the GameController
/// that loads the game.
/// </summary>
public static class ArenaScene
{
    /// <summary>
    /// Unity calls this static method when the runtime loads, with no instance, so the scene
    /// builder is registered before anything asks for "arena".
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        Engine.RegisterScene("arena", Build);
    }

    /// <summary>
    /// Objects are made in a fixed order because later steps need earlier results: input must exist
    /// before the blocker is wired to it, and the game controller must exist before the world and
    /// battle UIs get their _game.
    /// </summary>
    static void Build()
    {
        var canvas = Node("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
        // The canvas is laid out against a 1920 by 1080 reference size.
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        var input = Add<MainInputController>("input", canvas.transform);
        Stretch(input.gameObject);
        var ui = Add<WorldUIController>("worldUI", canvas.transform);
        var battleUI = Add<BattleUIController>("battleUI", canvas.transform);
        var titles = Add<WorldTitleManager>("titles", canvas.transform);
        // The modals object is stretched over the canvas, and its input blocker is stretched
        // inside it. The blocker gets an Image so it has a graphic that pointer raycasts can hit.
        var modals = Node("modals", canvas.transform, typeof(Modals));
        Stretch(modals);
        var blocker = Add<ModalsInputBlocker>("inputBlocker", modals.transform);
        blocker.gameObject.AddComponent<Image>();
        Stretch(blocker.gameObject);
        Wire(blocker, "_input", input);
        // Modals keeps the blocker as a plain GameObject, while Wire gave the same blocker to the
        // input controller.
        modals.GetComponent<Modals>()._inputBlocker = blocker.gameObject;

        var rig = new GameObject("camera").AddComponent<CameraController>();
        var camera = new GameObject("mainCamera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.SetParent(rig.transform, false);
        // The camera sits 10 units above its rig, so the rig's position stays the ground point
        // being looked at, as CameraController expects.
        camera.transform.localPosition = new Vector3(0, 10, 0);
        rig._mainCamera = camera.GetComponent<Camera>();
        Anim(new GameObject("dayTime", typeof(DayTimeController)), Clip("Day", 1f), Clip("Night", 1f, "Night"));

        var map = new GameObject("worldMap").AddComponent<WorldMapController>();
        // The map gets three empty child containers: paths, resources and places.
        foreach (string child in new[] { "paths", "resources", "places" })
            new GameObject(child).transform.SetParent(map.transform, false);
        map._worldMapHexagon = Resources.Load<GameObject>("worldMap/hexagonPrefab");
        // Starts with empty meshes: two shore meshes, three domain meshes and one grass shore
        // mesh.
        map._shores = new List<Mesh> { new Mesh(), new Mesh() };
        map._domains = new List<Mesh> { new Mesh(), new Mesh(), new Mesh() };
        map._grassShore = new Mesh();
        var frame = new GameObject("frame").AddComponent<WorldFrame>();
        frame.transform.SetParent(map.transform, false);
        // Each name starts with an underscore, so the same string names the child object and is
        // passed to Wire as the frame's member name.
        foreach (string part in new[] { "_curb", "_edge" })
        {
            var go = new GameObject(part, typeof(MeshFilter), typeof(MeshRenderer));
            go.transform.SetParent(frame.transform, false);
            Wire(frame, part, go);
        }
        Wire(map, "_frame", frame);

        var players = new GameObject("players").AddComponent<PlayersController>();
        var game = new GameObject("game").AddComponent<GameController>();
        game._worldUI = ui;
        game._battleUI = battleUI;
        game._players = players;
        game._inputController = input;

        // world
        ui._game = game;
        ui._camera = rig;
        ui._playground = map;
        ui._pathController = new GameObject("worldPath").AddComponent<PathController>();
        ui._armySelectionCursor = new GameObject("armySelectionCursor");
        // Both the cursor and the map's child containers are parented to the map, so they are
        // placed relative to it.
        ui._armySelectionCursor.transform.SetParent(map.transform, false);

        var menu = Add<GameMenuController>("gameMenu", ui.transform);
        menu._table = Add<SavedGamesTable>("table", menu.transform);
        menu._table._items = Node("items", menu._table.transform).transform;
        // The loop runs while i <= SaveSlotCount, so a count of N gives N+1 rows, named slot0 to
        // slotN.
        for (int i = 0; i <= SavedGamesTable.SaveSlotCount; i++)
        {
            var row = Add<SaveGameTableItem>("slot" + i, menu._table._items);
            row.gameObject.AddComponent<Image>();
            row._table = menu._table;
            row._tabRemove = Button("remove", row.transform, row.OnRemove, "$GUI_DELETE").gameObject;
        }
        // The save button is built with Node instead of Button because it also carries
        // RequirementNotTutorial, so its click listener and localized text are added by hand.
        var save = Node("save", menu.transform, typeof(Image), typeof(ExtendedButton), typeof(RequirementNotTutorial));
        save.GetComponent<ExtendedButton>().onClick.AddListener(menu.OnSave);
        Localized("Text", save.transform, "$GUI_SAVE");
        Button("leave", menu.transform, menu.OnLeave, "$GUI_LEAVE");
        Button("close", menu.transform, menu.Hide, "$GUI_BACK");
        // The menu starts inactive. The menu button made below opens it through menu.Show.
        menu.gameObject.SetActive(false);

        var armyPanel = Panel<ArmyPanelController>("armyPanel", ui.transform);
        Slots(armyPanel.transform);
        armyPanel._cancel = Button("cancel", armyPanel.transform, armyPanel.Deselect);
        armyPanel._formation = Button("info", armyPanel.transform, armyPanel.OnShowExtendedInfo);
        armyPanel._movement = Button("movement", armyPanel.transform, armyPanel.OnShowUnitBars);
        armyPanel._movementValue = Label("value", armyPanel._movement.transform);
        armyPanel._movementMax = Label("max", armyPanel._movement.transform);
        // Bars, split bar and stats each get a back reference to the army panel and their own
        // stretched, hidden blocker button.
        var bars = Add<ArmyBarsController>("bars", armyPanel.transform);
        armyPanel._armyBars = bars;
        bars._armyPanel = armyPanel;
        bars._blocker = Blocker("barsBlocker", armyPanel.transform);
        for (int i = 0; i < ArmyController.MaxUnitCount; i++)
            Add<ArmyPanel.UnitBar>("bar" + i, bars.transform).gameObject.SetActive(false);
        var split = Add<SplitBarController>("splitBar", armyPanel.transform);
        armyPanel._splitBar = split;
        split._armyPanel = armyPanel;
        split._blocker = Blocker("splitBlocker", armyPanel.transform);
        split._bar = Add<ArmyPanel.SplitBar>("bar", split.transform);
        split._bar.gameObject.SetActive(false);
        var stats = Add<ArmyStatsController>("stats", armyPanel.transform);
        armyPanel._armyStats = stats;
        stats._armyPanel = armyPanel;
        stats._blocker = Blocker("statsBlocker", armyPanel.transform);

        var kingdom = Add<KingdomPanelController>("kingdomPanel", ui.transform);
        Node("layout", Add<KingdomPanel.ItemsGroup>("armyItems", kingdom.transform).transform);

        var town = Panel<TownPanelController>("townPanel", ui.transform);
        var right = Node("rightSide", town.transform).transform;
        var units = Node("units", right).transform;
        var layout = Node("layout", units).transform;
        // Six hidden unit items. Each one keeps the units container as its scroll rect transform.
        for (int i = 0; i < 6; i++)
        {
            var item = Add<TownPanel.UnitItem>("unit" + i, layout);
            item._buyButton = Button("buy", item.transform, item.OnBuyButton, "$GUI_BUY");
            Button("info", item.transform, item.OnShowExtendedInfo);
            item._scrollRectTransform = (RectTransform)units;
            item.gameObject.SetActive(false);
        }
        Localized("noUnits", units, "$GUI_TOWN_NO_UNITS");
        var spells = Node("spells", right).transform;
        for (int level = 1; level <= 3; level++)
        {
            var slots = Node("level" + level, spells).transform;
            // Level 1 gets three spell slots and levels 2 and 3 get two each, seven in all.
            for (int i = 0; i < (level == 1 ? 3 : 2); i++)
                Node("slot" + i, slots);
        }
        var bookmarks = Node("bookmarks", right).transform;
        Button("bookmarkUnits", bookmarks, ui.ShowTownUnits, "$GUI_TOWN_UNITS");
        Button("bookmarkSpells", bookmarks, ui.ShowTownSpells, "$GUI_TOWN_SPELLS");
        var left = Node("leftSide", town.transform).transform;
        // Find looks up the child that Add just created by its name, so the name passed to Find
        // must match the name given to Add.
        Add<TownPanel.UpgradeButton>("upgrade", left)._button = Button("button", left.Find("upgrade"), town.OnUpgrade);
        Add<TownPanel.MigrateButton>("migrate", left)._button = Button("button", left.Find("migrate"), town.OnMigrate);
        Add<Image>("label", left);
        Label("blocker", town.transform);
        Label("blockerBack", town.transform);
        // The town panel's close button calls the army panel's Deselect, not a town panel method.
        Button("close", town.transform, armyPanel.Deselect, "$GUI_BACK");

        var resources = Panel<WorldResourcesPanel>("resourcesPanel", ui.transform);
        resources._gold = Label("gold", resources.transform);
        resources._mana = Label("mana", resources.transform);
        resources._manaMax = Label("manaMax", resources.transform);
        resources._spellPower = Label("spellPower", resources.transform);
        resources._goldMessages = Node("goldMessages", resources.transform).transform;
        resources._manaMessages = Node("manaMessages", resources.transform).transform;
        // Gold income has rows for towns, mines and armies, while mana has only towns and mines.
        // Only the gold popup gets a sum label.
        resources._goldIncomeObject = Income("goldIncome", resources.transform, "towns", "mines", "armies");
        resources._manaIncomeObject = Income("manaIncome", resources.transform, "towns", "mines");
        Label("sum", resources._goldIncomeObject.transform);
        Button("goldIncomeButton", resources.transform, resources.OnShowGoldIncome);
        Button("manaIncomeButton", resources.transform, resources.OnShowManaIncome);

        // This uses the same pattern as the town panel: Add creates the panel, and Find fetches it
        // again to parent its text label.
        Add<DatePanelController>("datePanel", ui.transform)._text = Label("text", ui.transform.Find("datePanel"));
        Panel<TurnPanelController>("turnPanel", ui.transform)._text = Label("text", ui.transform.Find("turnPanel"));
        Add<DirectionsController>("directions", ui.transform);
        var endTurn = Button("endTurn", ui.transform, ui.OnEndTurn, "$GUI_END_TURN");
        ui._buttonEndTurnAnimator = endTurn.gameObject.AddComponent<Animator>();
        var menuButton = Button("menu", ui.transform, menu.Show, "$GUI_MENU");
        ui._buttonGameMenuAnimator = menuButton.gameObject.AddComponent<Animator>();
        // Both buttons are added to ui._userButtons through ButtonController, which can show or
        // hide them as a group.
        ui._userButtons.Add(endTurn.gameObject.AddComponent<ButtonController>());
        ui._userButtons.Add(menuButton.gameObject.AddComponent<ButtonController>());

        titles._messagePrefab = Resources.Load<GameObject>("gui/titles/messagePrefab");
        titles._resourcesPanel = resources;

        // battle
        var battleMap = new GameObject("battleMap").AddComponent<BattleMapController>();
        battleMap._battleMapHexagon = Resources.Load<GameObject>("battleMap/battleHexagonPrefab");
        battleUI._game = game;
        battleUI._camera = rig;
        battleUI._playground = battleMap;
        battleUI._pathController = new GameObject("battlePath").AddComponent<PathController>();
        battleUI._selectionCursor = new GameObject("battleSelectionCursor");
        // The battle cursor is parented to the battle map, just as the world cursor is parented to
        // the world map.
        battleUI._selectionCursor.transform.SetParent(battleMap.transform, false);
        var unitPanel = Panel<UnitPanelController>("unitPanel", battleUI.transform);
        var unitBars = Node("bars", unitPanel.transform).transform;
        // Both unit bars, lives and movement, get the same parts: a bar image, a value label and a
        // max label.
        foreach (string bar in new[] { "lives", "movement" })
        {
            var row = Node(bar, unitBars).transform;
            Add<Image>("bar", row);
            Label("value", row);
            Label("max", row);
        }
        Node("enchantments", unitPanel.transform);
        Button("cancel", unitPanel.transform, unitPanel.OnCancelUnit, "$GUI_BACK");
        Button("info", unitPanel.transform, unitPanel.OnShowExtendedInfo);
        var actions = Node("actions", unitPanel.transform).transform;
        // Three action slots, action0 to action2, each holding one icon image.
        for (int i = 0; i < 3; i++)
            Add<Image>("icon", Node("action" + i, actions).transform);
        var spellBook = Panel<SpellBookController>("spellBook", battleUI.transform);
        var book = Node("book", spellBook.transform).transform;
        Node("items", book);
        Button("prevPage", book, spellBook.ShowPrevPage);
        Button("nextPage", book, spellBook.ShowNextPage);
        var spellPanel = Panel<SpellPanelController>("spellPanel", battleUI.transform);
        Node("spell", spellPanel.transform);
        spellPanel._spellBook = spellBook;
        // The spell panel keeps the image of the button that opens the spell book, not the button
        // itself.
        spellPanel._spellBookIcon = Button("spellBook", spellPanel.transform, battleUI.OpenSpellbook).image;
        Panel<BattleResourcesPanel>("resourcesPanel", battleUI.transform);
        Node("headlines", battleUI.transform);
        var battleEndTurn = Button("endTurn", battleUI.transform, battleUI.EndTurnSimple, "$GUI_END_TURN");
        // The battle end-turn button gets its own animator with Shown, StartPulsing, Pulsing and
        // StopPulsing clips, apart from the panels' show and hide set.
        battleUI._endTurnAnimator = Anim(battleEndTurn.gameObject, Clip("Shown", 1f), Clip("StartPulsing", 0.1f, "Pulsing"), Clip("Pulsing", 1f, "Pulsing"), Clip("StopPulsing", 0.1f));
        battleUI._userButtons.Add(battleEndTurn.gameObject.AddComponent<ButtonController>());
        // Hidden until NewTurn shows it for a human's turn.
        battleEndTurn.gameObject.SetActive(false);
        Button("autoResolve", battleUI.transform, battleUI.AutoFinish, "$GUI_BATTLE_AUTO_RESOLVE");
        battleUI._attackPreview = Add<AttackPreviewInfo>("attackPreview", battleUI.transform);
        // The attack preview stays hidden until AttackPreviewInfo.Show activates it over a target.
        battleUI._attackPreview.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds a controller and gives its object the shared four-clip animator: Hidden, Show, Shown
    /// and Hide, with 0.2 s transitions.
    /// </summary>
    static T Panel<T>(string name, Transform parent) where T : PanelController
    {
        var panel = Add<T>(name, parent);
        Anim(panel.gameObject, Clip("Hidden", 0f, "Hidden"), Clip("Show", 0.2f, "Shown"), Clip("Shown", 0f, "Shown"), Clip("Hide", 0.2f, "Hidden"));
        return panel;
    }

    /// <summary>
    /// A button with no click action, stretched over its parent and left inactive until a panel
    /// activates it.
    /// </summary>
    static Button Blocker(string name, Transform parent)
    {
        var button = Button(name, parent, null);
        Stretch(button.gameObject);
        button.gameObject.SetActive(false);
        return button;
    }

    /// <summary>
    /// Slots are spaced 120 units apart along x, so slot3 sits at x = 360.
    /// </summary>
    static void Slots(Transform parent)
    {
        var slots = Add<ArmyAdapter>("slots", parent).transform;
        // Side by side, so a dragged unit drops on the slot under the pointer.
        for (int i = 0; i < ArmyController.MaxUnitCount; i++)
            Node("slot" + i, slots, typeof(Image), typeof(UnitSlot)).transform.localPosition = new Vector3(i * 120, 0);
    }

    /// <summary>
    /// An income popup with a value row per source, shown for a while by its Show trigger.
    /// </summary>
    static GameObject Income(string name, Transform parent, params string[] rows)
    {
        // Each row gets a child node named after the row, holding a "value" label. For example,
        // gold gets towns/value, mines/value and armies/value.
        var income = Node(name, parent);
        Anim(income, Clip("Hidden", 1f), Clip("Show", 0.2f, "Shown"), Clip("Shown", 1f, "Shown"), Clip("Hide", 0.2f));
        foreach (string row in rows)
            Label("value", Node(row, income.transform).transform);
        return income;
    }
}

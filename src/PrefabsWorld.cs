/*
 * Registers builders for the world map's prefabs: player roots, hexagons, armies, towns, mines,
 * places, resources, trees, panel items and the world's modal windows. Small helpers share the
 * building. Obj makes a plain or component-bearing GameObject, and Player gives each player
 * controller its grouping children. Mine and Place register prefabs that differ only by a type or
 * a key, and Message builds a timed title. Modal contents are filled by callbacks such as
 * Continue. Wire sets non-public fields by reflection where a builder can't assign them directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Modal;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// The prefabs the world map creates: players, armies, towns, places, mines, resources, the
/// environment, flags, cursors, the world windows and the panels' items.
/// </summary>
public static partial class Prefabs
{
    [RuntimeInitializeOnLoadMethod]
    static void RegisterWorld()
    {
        // Four player prefabs share the Player builder and differ only in the controller type. For
        // example, "computerPlayerPrefab" builds a ComputerPlayer with the same six children.
        Resources.RegisterPrefab("playerPrefab", Player<HumanPlayer>);
        Resources.RegisterPrefab("computerPlayerPrefab", Player<ComputerPlayer>);
        Resources.RegisterPrefab("tutorialComputerPlayerPrefab", Player<TutorialPlayer>);
        Resources.RegisterPrefab("independentsPrefab", Player<IndependentsController>);

        Resources.RegisterPrefab("worldMap/hexagonPrefab", () => {
            var hex = Obj<WorldHexagonController>("hexagon");
            Obj("environment", hex.transform);
            hex._paths = Obj("paths", hex.transform).transform;
            hex._terrain = Obj("terrain", hex.transform, typeof(MeshRenderer));
            // Obj gives these three children a MeshRenderer and this line adds a MeshFilter, so
            // the field holds the filter. _terrain above keeps the GameObject itself, with no
            // MeshFilter.
            hex._terranShore = Obj("terrainShore", hex.transform, typeof(MeshRenderer)).AddComponent<MeshFilter>();
            hex._shore = Obj("shore", hex.transform, typeof(MeshRenderer)).AddComponent<MeshFilter>();
            hex._domain = Obj("domain", hex.transform, typeof(MeshRenderer)).AddComponent<MeshFilter>();
            return hex.gameObject;
        });
        Resources.RegisterPrefab("worldMap/armies/armyPrefab", () => Obj<ArmyController>("army").gameObject);
        Resources.RegisterPrefab("worldMap/armies/garrisonArmyPrefab", () => Obj<GarrisonArmy>("garrison").gameObject);
        Resources.RegisterPrefab("worldMap/armies/armyCursorPrefab", () => {
            var cursor = Obj<ArmyCursor>("armyCursor");
            Obj("bar", cursor.transform, typeof(MeshRenderer));
            return cursor.gameObject;
        });
        Resources.RegisterPrefab("worldMap/cursorSectorPrefab", () => Obj("sector", null));
        Resources.RegisterPrefab("worldMap/flagPrefab", () => {
            var flag = Obj<FlagController>("flag");
            flag.gameObject.AddComponent<Animator>();
            flag._flag = Obj("cloth", flag.transform, typeof(MeshRenderer));
            return flag.gameObject;
        });
        Resources.RegisterPrefab("worldMap/towns/townPrefab", () => Obj("town", null, typeof(TownController), typeof(Animator)));
        // All five town models build the same empty "model" object; only the path they are
        // registered under differs.
        foreach (string model in new[] { "settlementModel", "elvesTownModel", "orcsTownModel", "undeadTownModel", "dwarfsTownModel" })
            Resources.RegisterPrefab("worldMap/towns/" + model, () => Obj("model", null));
        Resources.RegisterPrefab("worldMap/mines/goldMinePrefab", () => Mine(ResourceType.GOLD));
        Resources.RegisterPrefab("worldMap/mines/manaMinePrefab", () => Mine(ResourceType.MANA));

        // Each place is registered under "worldMap/places/" with its key as title. For example,
        // "$PLACE_WELL" gets the info key "$PLACE_WELL_INFO".
        Place<WellController>("wellPrefab", "$PLACE_WELL");
        Place<ChapelController>("chapelPrefab", "$PLACE_CHAPEL");
        Place<RuinsController>("ruinsPrefab", "$PLACE_RUINS");
        Place<PortalController>("portalPrefab", "$PLACE_PORTAL");
        Place<BlackMarketController>("blackMarketPrefab", "$PLACE_BLACK_MARKET");
        Place<ShipyardController>("shipyardPrefab", "$PLACE_SHIPYARD");
        Place<BridgeController>("bridgePrefab", "$PLACE_BRIDGE");
        Place<WindMillController>("windmillPrefab", "$PLACE_WINDMILL");
        Place<WatchTowerController>("watchTowerPrefab", "$PLACE_WATCHTOWER");

        // The amounts a gold pile and a treasure carry in the shipped maps.
        Resources.RegisterPrefab("worldMap/resources/goldPrefab", () => { var gold = Obj<ResourceController>("gold"); gold._gold = 200; return gold.gameObject; });
        Resources.RegisterPrefab("worldMap/resources/treasurePrefab", () => { var treasure = Obj<TreasureController>("treasure"); treasure._gold = 100; return treasure.gameObject; });
        Resources.RegisterPrefab("worldMap/resources/scrollPrefab", () => Obj<ScrollsController>("scroll").gameObject);
        Resources.RegisterPrefab("worldMap/resources/shipPrefab", () => Obj("ship", null, typeof(ShipController), typeof(Animator)));
        // Pine gets 9 variants and palm and marsch get 3 each, so 15 tree prefabs in all. The
        // first pine is registered as "worldMap/environment/pineTree1Prefab".
        foreach (var kind in new[] { TreeController.Type.PINE, TreeController.Type.PALM, TreeController.Type.MARSCH })
            for (int i = 1; i <= (kind == TreeController.Type.PINE ? 9 : 3); i++)
            {
                // The builder lambda captures this per-iteration local, so each registered tree
                // keeps the kind it was registered for; i only builds the path and is not
                // captured.
                var type = kind;
                Resources.RegisterPrefab("worldMap/environment/" + kind.ToString().ToLower() + "Tree" + i + "Prefab", () => {
                    var tree = Obj<TreeController>("tree");
                    tree.gameObject.AddComponent<MeshFilter>();
                    tree._name = type;
                    // Every tree variant is both an obstacle and a blocker of ranged attacks.
                    tree._isObstacle = tree._blocksRanged = true;
                    return tree.gameObject;
                });
            }
        Resources.RegisterPrefab("fx/teleport/effectPrefab", () => Obj("teleport", null));

        Resources.RegisterPrefab("gui/kingdomPanel/armyPrefab", () => {
            var item = Add<KingdomPanel.ArmyItemController>("armyItem", null);
            // The "unit" and "moveBar" images are not stored in any field here.
            Add<Image>("unit", item.transform);
            Add<Image>("moveBar", item.transform);
            return item.gameObject;
        });
        Resources.RegisterPrefab("gui/armyPanel/unitItemPrefab", () => Node("unitItem", null, typeof(Image), typeof(ArmyPanel.UnitItem)));
        Resources.RegisterPrefab("gui/resources/messagePrefab", () => {
            var message = Message("message");
            // Only the resources message gets this extra "/day" label; the titles message built
            // below is plain.
            Label("textAday", message.transform, "/day");
            return message;
        });
        Resources.RegisterPrefab("gui/titles/messagePrefab", () => Message("news"));
        Resources.RegisterPrefab("gui/modals/spellItemPrefab", () => {
            var item = Add<SpellItem>("spellItem", null);
            item.gameObject.AddComponent<Image>();
            Button("icon", item.transform, item.OnClick);
            return item.gameObject;
        });

        // These four windows get only a continue button. The treasure and scroll windows use the
        // same ResourceWindow type under two paths.
        Modal<EventWindow>("eventWindowPrefab", Continue);
        Modal<NewTurnWindow>("newTurnWindowPrefab", Continue);
        Modal<PlaceWindow>("placeWindowPrefab", Continue);
        Modal<ResourceWindow>("resourceTreasureWindowPrefab", Continue);
        Modal<ResourceWindow>("resourceScrollWindowPrefab", Continue);
        // Unlike the windows built by Continue, the victory window's continue button calls Close
        // rather than OnContinue.
        Modal<VictoryWindow>("victoryWindowPrefab", w => Button("continue", w.transform, w.Close, "$GUI_CONTINUE"));
        Modal<ExplorationWindow>("explorationWindowPrefab", w => {
            Button("continue", w.transform, w.OnContinue, "$GUI_CONTINUE");
            Button("close", w.transform, w.Close, "$GUI_BACK");
        });
        Modal<ArmyPropertyWindow>("armyPropertyWindowPrefab", w => {
            w._adapter = Slots<ArmyAdapter>("army", w.transform, typeof(UnitSlot));
            Button("close", w.transform, w.OnClose, "$GUI_CONTINUE");
        });
        Modal<ActionSelectionModal>("actionSelectionModal", w => {
            w._breakable = true;
            // Wire sets _items by reflection, since it is not assigned directly the way _breakable
            // is.
            Wire(w, "_items", Node("items", w.transform).transform);
            Button("cancel", w.transform, w.Close);
        });
        Resources.RegisterPrefab("gui/modals/actionSelectionItem", () => {
            var item = Add<ActionSelectionItem>("actionItem", null);
            Wire(item, "_image", item.gameObject.AddComponent<Image>());
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnClick);
            return item.gameObject;
        });
        Modal<BlackMarketWindow>("blackMarketWindowPrefab", w => {
            w._slots = new List<BlackMarketWindow.UIArtefactSlot>();
            for (int i = 0; i < 3; i++)
            {
                var slot = Node("slot" + i, w.transform).transform;
                // The three slots are named "slot0" to "slot2", and each holds a price label, a
                // ribbon and an "item" transform.
                w._slots.Add(new BlackMarketWindow.UIArtefactSlot { _price = Label("price", slot), _ribbon = Node("ribbon", slot), _slot = Node("item", slot).transform });
            }
            Button("close", w.transform, w.Close, "$GUI_BACK");
        });
        Modal<ShipyardWindow>("shipyardWindowPrefab", w => {
            w._mainText = Localized("title", w.transform, "$PLACE_SHIPYARD");
            Localized("info", w.transform, "$PLACE_SHIPYARD_INFO");
            w._resources = Node("price", w.transform).transform;
            Button("purchase", w.transform, w.OnPurchase, "$GUI_BUY");
            Button("close", w.transform, w.OnClose, "$GUI_BACK");
        });
        Resources.RegisterPrefab("gui/resourcePrefab", () => {
            var item = Add<PanelItemResource>("resource", null);
            item._image = item.gameObject.AddComponent<Image>();
            item._text = Label("value", item.transform);
            return item.gameObject;
        });
        Modal<BuyableHintModal>("artifactBuyPrefab", w => {
            Hint(w);
            w._price = Label("price", w.transform);
            Button("buy", w.transform, w.OnBuy, "$GUI_BUY");
        });
        // town: the next stage's units (at most 2 a level, shown when filled) and improvements
        Modal<TownUpgradeModal>("townUpgradeModal", w => {
            w._unitSlots = Node("units", w.transform).transform;
            for (int i = 0; i < 2; i++)
                Add<Image>("icon", Node("slot" + i, w._unitSlots).transform).transform.parent.gameObject.SetActive(false);
            w._improvementsSlots = Node("improvements", w.transform).transform;
            w._buttonUpgrade = Button("upgrade", w.transform, w.OnUpgrade, "$GUI_TOWN_BUILD");
            Button("close", w.transform, w.Close, "$GUI_BACK");
        });
        Modal<TownMigrateModal>("townMigrateModal", w => {
            w._button = Button("migrate", w.transform, w.OnMigrate, "$GUI_TOWN_BUILD");
            Button("close", w.transform, w.Close, "$GUI_BACK");
        });
        Resources.RegisterPrefab("gui/modals/advancedHintItemPrefab", () => {
            var item = Add<AdvancedHintItem>("hintItem", null);
            item.gameObject.AddComponent<Image>();
            Button("icon", item.transform, item.OnClick);
            return item.gameObject;
        });
    }

    /// <summary>
    /// With a null parent the object stays at the scene root. SetParent with false keeps the
    /// child's local position, rotation and scale rather than its world values.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The new object has no parent; callers that need a child use the non-generic Obj.
    /// </summary>
    static T Obj<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the editor's inspector does.
    /// </summary>
    public static void Wire(object target, string field, object value)
    {
        // Reflection with NonPublic does not return private fields declared on a base class, so
        // the loop walks up BaseType until one type declares the field. If no class in the chain
        // declares it, type becomes null and the next GetField throws NullReferenceException.
        System.Type type = target.GetType();
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null)
            type = type.BaseType;
        type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Continue is shared by four world windows and gives each one a "continue" button wired to its
    /// OnContinue.
    /// </summary>
    static void Continue(TextWindow w)
    {
        Button("continue", w.transform, w.OnContinue, "$GUI_CONTINUE");
    }

    static GameObject Player<T>() where T : PlayerController
    {
        // Every player root gets the same six grouping children, whatever the controller type.
        var player = Obj<T>("player");
        player._towns = Obj("towns", player.transform).transform;
        player._mines = Obj("mines", player.transform).transform;
        player._armies = Obj("armies", player.transform).transform;
        player._places = Obj("places", player.transform).transform;
        player._battleUnits = Obj("battleUnits", player.transform).transform;
        player._fortification = Obj("fortification", player.transform).transform;
        return player.gameObject;
    }

    static GameObject Mine(ResourceType type)
    {
        var mine = Obj<MineController>("mine");
        // The two mine prefabs differ only in the resource type stored in _name.
        mine._name = type;
        return mine.gameObject;
    }

    static void Place<T>(string name, string key) where T : GameObjectController
    {
        Resources.RegisterPrefab("worldMap/places/" + name, () => {
            // The name is used both in the registered path and as the GameObject's name, for
            // example "wellPrefab".
            var place = Obj<T>(name);
            var info = place.gameObject.AddComponent<PlaceInfo>();
            info._title = key;
            info._info = key + "_INFO";
            return place.gameObject;
        });
    }

    /// <summary>
    /// A title shown for 3 seconds; it destroys itself at the End state.
    /// </summary>
    static GameObject Message(string name)
    {
        var message = Add<Titles.Message>(name, null);
        // The Text goes on the message's root object, not on a child, so _text and the animated
        // object are the same GameObject.
        message._text = message.gameObject.AddComponent<Text>();
        Anim(message.gameObject, Clip("Show", 3f, "End"), Clip("End", 1f, "End"));
        return message.gameObject;
    }
}

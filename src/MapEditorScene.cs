/*
 * Registers a builder for the scene named mapEditor and, when that builder runs, assembles the
 * scene in code. The canvas holds the input surface, tool bar, menu, map-info dialog, the terrain,
 * road and object panels and the selection inspector. The editor object owns the world map, battle
 * map and camera rig as children. GUI, editor and panels reach each other through fields set here,
 * and the panels, dialog, inspector and selection box start inactive.
 */
using System.Collections.Generic;
using MapEditor;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// Builds the map editor scene: the canvas (input, tool bar, menu, map-info dialog, the tools'
/// panels and the inspector of the selected object), the editor with its world map, battle map
/// and camera, the players and the selection box.
/// </summary>
public static class MapEditorScene
{
    /// <summary>
    /// Unity calls this at startup; it only registers Build under the name mapEditor, and the scene
    /// objects are made only when Build itself runs.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        Engine.RegisterScene("mapEditor", Build);
    }

    static void Build()
    {
        var canvas = Node("Canvas", null, typeof(Canvas), typeof(CanvasScaler)).GetComponent<Canvas>();
        var input = Stretch(Node("input", canvas.transform, typeof(Image), typeof(MainInputController))).GetComponent<MainInputController>();
        var editor = new GameObject("editor").AddComponent<EditorController>();
        var players = new GameObject("players").AddComponent<PlayersController>();
        var bbox = new GameObject("selectionBox").AddComponent<BoundingBoxController>();
        // The selection box exists from the start but is hidden; the selection inspector keeps the
        // reference to it further down.
        bbox.gameObject.SetActive(false);

        var world = Child("worldMap", editor.transform).AddComponent<EditorWorldMap>();
        // The four folders are created here so that the road editor can later look up its paths
        // folder by name with transform.Find.
        foreach (string folder in new[] { "paths", "resources", "places", "obstacles" })
            Child(folder, world.transform);
        // The world map's fields are filled directly after AddComponent: prefabs loaded from
        // Resources, and fresh empty meshes, two for _shores and three for _domains.
        world._worldMapHexagon = Resources.Load<GameObject>("worldMap/hexagonPrefab");
        world._shores = new List<Mesh> { new Mesh(), new Mesh() };
        world._domains = new List<Mesh> { new Mesh(), new Mesh(), new Mesh() };
        world._grassShore = new Mesh();
        world._terrainPathPointPrefab = Resources.Load<GameObject>("mapEditor/pathPointPrefab");
        var frame = Child("frame", world.transform).AddComponent<WorldFrame>();
        // The frame's curb and edge children, and then the frame itself, go to Prefabs.Wire with
        // the field name as a string instead of being assigned like the public fields.
        Prefabs.Wire(frame, "_curb", Child("curb", frame.transform, typeof(MeshFilter), typeof(MeshRenderer)));
        Prefabs.Wire(frame, "_edge", Child("edge", frame.transform, typeof(MeshFilter), typeof(MeshRenderer)));
        Prefabs.Wire(world, "_frame", frame);
        var battle = Child("battleMap", editor.transform).AddComponent<EditorBattleMap>();
        battle._battleMapHexagon = Resources.Load<GameObject>("battleMap/battleHexagonPrefab");
        battle._armySlotPrefab = Resources.Load<GameObject>("mapEditor/armySlotPrefab");
        var rig = Child("camera", editor.transform).AddComponent<CameraController>();
        rig._mainCamera = Child("main", rig.transform, typeof(Camera)).GetComponent<Camera>();
        rig._mainCamera.tag = "MainCamera";
        // The camera sits 20 units above its rig and the rig is placed at (10, 0, 8), so an
        // unrotated rig leaves the camera at (10, 20, 8) in world space.
        rig._mainCamera.transform.localPosition = new Vector3(0, 20, 0);
        rig.transform.position = new Vector3(10, 0, 8);

        var gui = canvas.gameObject.AddComponent<GUIController>();
        // GUI and editor point at each other, and the editor also holds the input surface and the
        // players.
        editor._gui = gui;
        editor._inputController = input;
        editor._players = players;
        gui._editor = editor;

        var bar = Node("toolbar", canvas.transform).transform;
        gui._mapTypeDropdown = Add<Dropdown>("mapType", bar);
        gui._mapTypeDropdown.options.Add(new Dropdown.OptionData { text = "World" });
        gui._mapTypeDropdown.options.Add(new Dropdown.OptionData { text = "Battle" });
        Button("menu", bar, gui.OnShowMenu, "$EDITOR_MENU");
        Button("mapInfo", bar, gui.OnShowMapInfo, "$EDITOR_MAP_INFO");

        var menu = Node("menu", canvas.transform);
        gui._menu = menu;
        Button("newWorldMap", menu.transform, editor.ShowNewMapDialog, "$EDITOR_NEW_WORLD_MAP");
        // New battle map hides the menu before creating the map, while the new and open entries
        // call ShowNewMapDialog directly.
        Button("newBattleMap", menu.transform, () => { gui.OnHideMenu(); editor.CreateBattleMap(); }, "$EDITOR_NEW_BATTLE_MAP");
        Button("openMap", menu.transform, editor.ShowNewMapDialog, "$EDITOR_OPEN_MAP");
        Button("close", menu.transform, gui.OnHideMenu, "$EDITOR_CLOSE");

        var info = Add<MapInfoController>("mapInfo", canvas.transform);
        gui._mapInfo = info;
        info._editor = editor;
        info._mapName = Add<InputField>("name", info.transform);
        info._mapName.placeholder = Localized("placeholder", info._mapName.transform, "$EDITOR_MAP_NAME");
        string[] sizes = { "S", "M", "L", "XL" };
        for (int i = 0; i < sizes.Length; i++)
        {
            // Each size button is made without an action or text key. It passes its index as a
            // persistent int argument, so S, M, L and XL call OnCreateWorldMap with 0, 1, 2 and 3,
            // and a plain label shows the letters.
            var size = Button(sizes[i], info.transform, null);
            size.onClick.AddPersistentListener<int>(info.OnCreateWorldMap, i);
            Label("Text", size.transform, sizes[i]);
        }
        Button("save", info.transform, gui.OnSave, "$EDITOR_SAVE");
        Button("load", info.transform, gui.OnLoad, "$EDITOR_LOAD");
        Button("close", info.transform, () => info.Show(false), "$EDITOR_CLOSE");
        info._playerSlots = Node("players", info.transform).transform;
        Localized("title", info._playerSlots, "$EDITOR_PLAYERS");
        Button("add", info._playerSlots, info.OnAddPlayer, "$EDITOR_ADD_PLAYER");
        info.gameObject.SetActive(false);

        var terrain = Add<TerrainEditorController>("terrain", canvas.transform);
        terrain._editor = editor;
        terrain._brushSlider = Add<Slider>("brush", terrain.transform);
        // The brush slider keeps the default minimum of 0, goes up to 4 and starts at 1.
        terrain._brushSlider.maxValue = 4;
        terrain._brushSlider.value = 1;
        terrain._textureSlots = Node("textures", terrain.transform).transform;
        // Each texture type gives a slot named in lower case and a key in upper case, e.g. MARSCH
        // gives slot marsch and key $EDITOR_MARSCH.
        foreach (string type in new[] { "WATER", "SAND", "GRASS", "MARSCH", "SNOW" })
            Slot(type.ToLower(), terrain._textureSlots, terrain, "$EDITOR_" + type);
        // Trees and erase are built like the texture slots but sit on the panel itself, and the
        // panel keeps them in their own fields.
        terrain._treesSlot = Slot("trees", terrain.transform, terrain, "$EDITOR_TREES");
        terrain._eraseSlot = Slot("erase", terrain.transform, terrain, "$EDITOR_ERASE");
        Button("randomize", terrain.transform, terrain.OnRandomizeTerrainStyle, "$EDITOR_RANDOMIZE");
        terrain.gameObject.SetActive(false);

        var roads = Node("roads", canvas.transform).AddComponent<TerrainPathEditor>();
        roads._editor = editor;
        roads._pathFolder = world.transform.Find("paths");
        roads.gameObject.SetActive(false);

        var objects = Add<ObjectEditor>("objects", canvas.transform);
        objects._editor = editor;
        string[] palette = { "worldMap/towns/editorTown", "worldMap/armies/army", "mapEditor/randomArmy1", "mapEditor/randomArmy2",
            "mapEditor/randomArmy3", "worldMap/mines/goldMine", "worldMap/mines/manaMine", "worldMap/places/windmill",
            "worldMap/places/watchTower", "worldMap/places/well", "worldMap/places/chapel", "worldMap/places/ruins",
            "worldMap/places/blackMarket", "worldMap/places/shipyard", "worldMap/places/bridge", "worldMap/resources/gold",
            "worldMap/resources/treasure", "worldMap/resources/scroll", "worldMap/environment/pineTree1", "worldMap/environment/palmTree1",
            "worldMap/environment/marschTree1" };
        foreach (string path in palette)
        {
            // The button and its label take the part after the last slash, e.g. goldMine.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            // The kind is set by the first substring that matches, in this order: rmy, towns,
            // mines, places, resources, else environment. So mapEditor/randomArmy2 is ARMIES,
            // worldMap/places/well is PLACES and worldMap/environment/palmTree1 falls through to
            // ENVIRONMENT.
            var type = path.Contains("rmy") ? ObjectType.ARMIES : path.Contains("towns") ? ObjectType.CITIES : path.Contains("mines") ? ObjectType.MINES
                : path.Contains("places") ? ObjectType.PLACES : path.Contains("resources") ? ObjectType.RESOURCES : ObjectType.ENVIRONMENT;
            // The prefab is loaded at click time from the entry's path with Prefab appended, e.g.
            // worldMap/mines/goldMinePrefab. Path and type are locals of each iteration, so each
            // button keeps its own.
            Label("Text", Button(name, objects.transform, () => objects.Select(Resources.Load<GameObject>(path + "Prefab"), type)).transform, name);
        }
        objects.gameObject.SetActive(false);

        // Select passes null to SetTool; the other three buttons pass their panel.
        Button("select", bar, () => gui.SetTool(null), "$EDITOR_SELECT");
        Button("terrain", bar, () => gui.SetTool(terrain), "$EDITOR_TERRAIN");
        Button("roads", bar, () => gui.SetTool(roads), "$EDITOR_ROADS");
        Button("objects", bar, () => gui.SetTool(objects), "$EDITOR_OBJECTS");

        var selection = Add<SelectionVisualizerController>("selection", canvas.transform);
        gui._selection = selection;
        selection._editor = editor;
        selection._bbox = bbox;
        selection._players = players.transform;
        selection._canvas = canvas;
        selection._ownershipDropdown = Add<Dropdown>("owner", selection.transform);
        selection._rotationSlider = Add<Slider>("rotation", selection.transform);
        selection._rotationSlider.minValue = -180;
        selection._rotationSlider.maxValue = 180;
        selection._scaleSlider = Add<Slider>("scale", selection.transform);
        selection._scaleSlider.minValue = 0.5f;
        selection._scaleSlider.maxValue = 2;
        selection._armySelector = Add<ArmySelectionController>("army", selection.transform);
        // One unit slot per ArmyController.MaxUnitCount. The unit faction list starts with an
        // empty entry, so its Random is at index 1, while the town list below has Random at index
        // 0. The name dropdown gets no options here.
        for (int i = 0; i < ArmyController.MaxUnitCount; i++)
        {
            var unit = Add<UnitSelectionController>("slot" + i, selection._armySelector.transform);
            unit._armySelection = selection._armySelector;
            unit._faction = Options("faction", unit.transform, "", "Random", "ByPlayer", "Elves", "Orcs", "Undead", "Dwarfs");
            unit._name = Options("name", unit.transform);
            unit._level = Options("level", unit.transform, "-", "1", "2", "3");
        }
        selection._townSelector = Add<TownSelectionController>("town", selection.transform);
        selection._townSelector._factionDropdown = Options("faction", selection._townSelector.transform, "Random", "ByPlayer", "Elves", "Orcs", "Undead", "Dwarfs");
        selection._townSelector._statusDropdown = Options("status", selection._townSelector.transform, "Settlement", "Village", "Town", "Capitol");
        selection.gameObject.SetActive(false);
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's default local values, so it
    /// sits at its parent's origin.
    /// </summary>
    static GameObject Child(string name, Transform parent, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A slot with its image and a first child (the item the slot ignores pointers without).
    /// </summary>
    static TerrainSlotController Slot(string name, Transform parent, TerrainEditorController editor, string key)
    {
        var slot = Node(name, parent, typeof(Image), typeof(TerrainSlotController)).GetComponent<TerrainSlotController>();
        slot._terrainEditor = editor;
        Localized("item", slot.transform, key);
        return slot;
    }

    static Dropdown Options(string name, Transform parent, params string[] options)
    {
        var dropdown = Add<Dropdown>(name, parent);
        // With no options given, the dropdown stays empty, as the unit name list does.
        foreach (string option in options)
            dropdown.options.Add(new Dropdown.OptionData { text = option });
        return dropdown;
    }
}

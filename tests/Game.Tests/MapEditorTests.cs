// Map editor: what the mapEditor scene does, driven through the handlers its controls call.
using System.IO;
using System.Linq;
using MapEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapEditorTests
{
    /// <summary>
    /// Relies on the order of the scene's root objects: the canvas is the first and the editor the
    /// second.
    /// </summary>
    static Transform Canvas => SceneManager.GetActiveScene().GetRootGameObjects()[0].transform;
    static EditorController Editor => SceneManager.GetActiveScene().GetRootGameObjects()[1].GetComponent<EditorController>();

    // A fresh editor on a new S world map.
    static EditorController Load()
    {
        Scene.Boot();
        SceneManager.LoadScene("mapEditor");
        // One frame lets the scene finish loading before its controls are used. Clicking S then
        // builds a fresh small world map.
        Engine.Step(1);
        Click("mapInfo/S");
        return Editor;
    }

    static T Ui<T>(string path) => Canvas.Find(path).GetComponent<T>();

    static void Click(string path)
    {
        // Buttons fire their onClick. Any other control is treated as a palette slot and gets a
        // pointer click. Either way one frame is then stepped.
        if (Canvas.Find(path).GetComponent<Button>() is Button button)
            button.onClick.Invoke();
        else
            Ui<SlotController>(path).OnPointerClick(new PointerEventData());
        Engine.Step(1);
    }

    /// <summary>
    /// The cast with "as" gives null for a hex that is not a world hexagon.
    /// </summary>
    static WorldHexagonController Hex(int x, int y) => Editor.GetMap().GetHex(x, y) as WorldHexagonController;

    static PointerEventData At(Vector3 world)
    {
        // The screen depth is dropped, and only x and y become the pointer position.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return new PointerEventData { position = new Vector2(p.x, p.y) };
    }

    // A press and release of the map view at a point of the ground.
    static void Tap(Component hex) => Tap(hex.transform.position);

    static void Tap(Vector3 world) => Arena.Press(Canvas.GetComponentInChildren<MainInputController>(), world);

    static void Drag(Vector3 from, Vector3 to)
    {
        var input = Canvas.GetComponentInChildren<MainInputController>();
        // One event object is reused through the whole gesture: the press and begin-drag use the
        // start point, and then its position moves to the end point and it is marked as dragging.
        var data = At(from);
        input.OnPointerDown(data);
        input.OnBeginDrag(data);
        data.position = At(to).position;
        data.dragging = true;
        input.OnDrag(data);
        input.OnEndDrag(data);
        input.OnPointerUp(data);
        Engine.Step(1);
    }

    /// <summary>
    /// Opens the objects tab and picks the palette entry, so the next tap places that object.
    /// </summary>
    static void Place(string name, Component hex)
    {
        Click("toolbar/objects");
        Click("objects/" + name);
        Tap(hex);
    }

    static void Paint(string slot, Component hex, int brush = 1)
    {
        Click("toolbar/terrain");
        // The brush size is set before the texture is chosen. The default brush of 1 paints the
        // hex and its six neighbours in the tests below.
        Ui<Slider>("terrain/brush").value = brush;
        Click(slot);
        Tap(hex);
    }

    [Fact]
    public void SizeButtonsMakeAWaterMapWithItsRangeAndOnlyTheIndependents()
    {
        var editor = Load();
        var map = editor.GetWorldMap();
        // S comes last so that the later asserts see a 28 by 28 map.
        foreach (var (size, side) in new[] { ("M", 48), ("S", 28) })
        {
            Click("mapInfo/" + size);
            Assert.Equal((side, side), (map.GetWidth(), map.GetHeight()));
            // For S: 27 × 0.866 = 23.382 wide and 27 × 0.75 = 20.25 high. The water texture scale
            // and the curb width must both equal it.
            var range = new Vector2((side - 1) * 0.866f, (side - 1) * 0.75f);
            Assert.Equal(range, map.GetTerrainMaterial(TerrainType.WATER, "").GetTextureScale("_MainTex"));
            Assert.Equal(range.x, editor.transform.Find("worldMap/frame/curb").GetComponent<MeshRenderer>().material.GetFloat("_Width"));
        }
        // (27,27) is the far corner of the S map, and it is still water.
        Assert.True(Hex(27, 27).IsWater());
        Assert.Equal(new[] { "Independents" }, editor._players.Select(p => p.name));
        Assert.True(Ui<MapInfoController>("mapInfo").gameObject.activeSelf);
    }

    [Fact]
    public void MapTypeDropdownMakesABattleMapWithArmyMarkersThatHoldsOnlyEnvironment()
    {
        var editor = Load();
        var water = editor.GetWorldMap().GetTerrainMaterial(TerrainType.WATER, "").mainTexture;
        // Value 1 switches to a battle map. The world map then reports a width of 0.
        Ui<Dropdown>("toolbar/mapType").value = 1;
        var battle = editor.GetBattleMap();
        Assert.Equal((14, 20, 0), (battle.GetWidth(), battle.GetHeight(), editor.GetWorldMap().GetWidth()));
        // The new battle map carries 12 army markers that can be dragged.
        Assert.Equal(12, battle.GetComponentsInChildren<DraggerController>().Length);
        Paint("terrain/textures/grass", battle.GetHex(3, 3));
        // Painting on the battle map must leave the world's water texture as the same object.
        Assert.Same(water, editor.GetWorldMap().GetTerrainMaterial(TerrainType.WATER, "").mainTexture);
        Place("well", battle.GetHex(3, 3));
        Place("pineTree1", battle.GetHex(3, 3));
        // The well goes to no world folder. Only the pine ends up on the battle hex, as its single
        // environment child.
        Assert.Equal(0, editor.transform.Find("worldMap/places").childCount);
        Assert.Equal("pineTree1Prefab", battle.GetHex(3, 3).GetEnvironment().Cast<Transform>().Single().name);
        Click("toolbar/select");
        Tap(battle.GetHex(5, 5));
        Ui<Slider>("selection/rotation").value = 60;
        Ui<Slider>("selection/scale").value = 1.5f;
        // Selecting a battle hex shows the selection panel, but neither the army nor the town
        // inspector.
        Assert.Equal((true, false, false), (Canvas.Find("selection").gameObject.activeSelf, Canvas.Find("selection/army").gameObject.activeSelf, Canvas.Find("selection/town").gameObject.activeSelf));
    }

    [Fact]
    public void BrushPaintsTerrainAndRebuildsTheShoresAroundIt()
    {
        var editor = Load();
        Paint("terrain/textures/grass", Hex(10, 10));
        // Brush 1 on (10,10) turns seven hexes to grass: the hex and its six neighbours.
        Assert.Equal(7, editor.GetWorldMap().GetComponentsInChildren<WorldHexagonController>().Count(h => h.GetTerrainType() == TerrainType.GRASS));
        var next = (WorldHexagonController)Hex(10, 10).FindNeighbour(0);
        var shore = next._terranShore.mesh;
        // Brush 0 paints only the centre. The neighbour stays grass, but its shore mesh is
        // replaced by a new one.
        Paint("terrain/textures/sand", Hex(10, 10), 0);
        Assert.Equal((TerrainType.SAND, TerrainType.GRASS), (Hex(10, 10).GetTerrainType(), next.GetTerrainType()));
        Assert.NotSame(shore, next._terranShore.mesh);
        // Ends with a tap off the map, which must not throw.
        Tap(new Vector3(-50, 0, -50));
    }

    [Fact]
    public void TreesGrowOnLandOnlyEraseClearsThemAndStylesFollowTheMines()
    {
        var editor = Load();
        Paint("terrain/textures/grass", Hex(5, 5));
        Click("terrain/trees");
        Tap(Hex(5, 5));
        // (20,20) is still water, so the second tap adds no tree. The seven trees all come from
        // the grass patch.
        Tap(Hex(20, 20));
        var trees = editor.GetWorldMap().GetComponentsInChildren<TreeController>();
        Assert.Equal(7, trees.Length);
        Assert.Equal("pineTree1Prefab", Hex(5, 5).GetEnvironment().GetChild(0).name);
        Click("terrain/erase");
        // With brush 1 the eraser clears all seven trees in one tap.
        Tap(Hex(5, 5));
        Assert.Empty(editor.GetWorldMap().GetComponentsInChildren<TreeController>());

        Place("goldMine", Hex(6, 5));
        Click("toolbar/terrain");
        Click("terrain/randomize");
        // After randomizing, the grass hex at (6,5), which holds the gold mine, must get the
        // spatter style, and at least one water hex must get pebbles.
        Assert.Equal("grass_spatter", Hex(6, 5)._terrain.GetComponent<MeshRenderer>().material.name);
        Assert.Contains(editor.GetWorldMap().GetComponentsInChildren<WorldHexagonController>(), h => h._terrain.GetComponent<MeshRenderer>().material.name == "water_pebbles");
    }

    [Fact]
    public void RoadRunsOverLandBetweenItsPointsAndSkipsWater()
    {
        var editor = Load();
        // Brush 2 grasses a patch around (10,10) wide enough to cover (9,10) through (11,10).
        Paint("terrain/textures/grass", Hex(10, 10), 2);
        Click("toolbar/roads");
        Tap(Hex(9, 10));
        Tap(Hex(11, 10));
        // The tap on water at (20,20) must add no third control point.
        Tap(Hex(20, 20));
        var path = editor.transform.Find("worldMap/paths").GetComponentInChildren<TerrainPath>();
        Assert.Equal(2, path.GetComponentsInChildren<PathControlPoint>().Length);
        // Only the three hexes in the row between the two points carry path pieces.
        Assert.Equal(new[] { "hex9_10", "hex10_10", "hex11_10" }, editor.GetWorldMap().GetComponentsInChildren<WorldHexagonController>().Where(h => h._paths.childCount > 0).Select(h => h.name));
    }

    [Fact]
    public void PaletteObjectsGoToTheirOwnersAndFolders()
    {
        var editor = Load();
        var independents = editor._players._independents;
        var places = editor.transform.Find("worldMap");
        // Each entry is placed on its own hex in row 5 and must become the only child of its
        // folder: towns, armies and mines under the independents, the well under places, the gold
        // under resources, and the pine in its hex's environment.
        foreach (var (name, x, folder) in new[] { ("editorTown", 5, independents._towns), ("army", 0, independents._armies), ("goldMine", 7, independents._mines),
            ("well", 8, places.Find("places")), ("gold", 9, places.Find("resources")), ("pineTree1", 10, Hex(10, 5).GetEnvironment()) })
        {
            Place(name, Hex(x, 5));
            Assert.Equal(name + "Prefab", folder.Cast<Transform>().Single().name);
        }
        Place("editorTown", Hex(5, 5));
        // A second town on an occupied hex, followed by a tap off the map, still leaves one town.
        Tap(new Vector3(-50, 0, -50));
        Assert.Equal(1, independents._towns.childCount);
        Place("randomArmy2", Hex(6, 6));
        var army = (ArmyController)Hex(6, 6).OccupiedBy;
        // The random army fills the middle four of six slots with two level 1 and two level 2
        // placeholders.
        Assert.Equal(new[] { null, "randomLevel1", "randomLevel2", "randomLevel2", "randomLevel1", null }, army.GetUnits().Select(u => u?._desc.Name));
    }

    [Fact]
    public void InspectorEditsTheSelectedArmysSlotsAndTownsFactionAndStatus()
    {
        var editor = Load();
        Place("army", Hex(5, 5));
        Place("editorTown", Hex(7, 7));
        Click("toolbar/select");
        Tap(Hex(5, 5));
        Assert.Equal((true, false), (Canvas.Find("selection/army").gameObject.activeSelf, Canvas.Find("selection/town").gameObject.activeSelf));
        var slot = Ui<UnitSelectionController>("selection/army/slot0");
        // Faction option 4 is orcs, and the unit takes the name at option 2 of the name list.
        slot._faction.value = 4;
        slot._name.value = 2;
        var army = (ArmyController)Hex(5, 5).OccupiedBy;
        var unit = army.GetUnit(0);
        Assert.Equal(("orcs", slot._name.options[2].text), (unit.UnitFaction, unit.Name));
        Tap(Hex(7, 7));
        // In the town dropdown orcs is at index 3, not 4 as in the slot's faction list. Status 2
        // is Town.
        Ui<Dropdown>("selection/town/faction").value = 3;
        Ui<Dropdown>("selection/town/status").value = 2;
        var town = (EditorTown)Hex(7, 7).BasedBy;
        Assert.Equal(("orcs", TownController.Status.Town), (town._editorFaction, town.GetStatus()));
        Tap(Hex(5, 5));
        // Selecting the army again keeps the same unit object in slot 0.
        Assert.Same(unit, army.GetUnit(0));
    }

    [Fact]
    public void DragMovesTheObjectToTheHexWhereItEndsOrBackOffTheMap()
    {
        var editor = Load();
        Place("army", Hex(5, 5));
        Click("toolbar/select");
        var army = Hex(5, 5).OccupiedBy;
        Drag(Hex(5, 5).transform.position, Hex(8, 8).transform.position);
        // The army now stands on (8,8), and (5,5) is left empty.
        Assert.Equal((Hex(8, 8).gameObject, (GameObjectController)null), (army.GetField(), Hex(5, 5).OccupiedBy));
        Drag(Hex(8, 8).transform.position, new Vector3(-50, 0, -50));
        // A drag that ends off the map leaves the object where it was.
        Assert.Same(Hex(8, 8).gameObject, army.GetField());
        Place("pineTree1", Hex(11, 10));
        var pine = Hex(11, 10).GetEnvironment().GetChild(0);
        Click("toolbar/select");
        Drag(Hex(11, 10).transform.position, Hex(12, 10).transform.position);
        Drag(Hex(12, 10).transform.position, new Vector3(-50, 0, -50));
        // The pine ends up in (12,10)'s environment, placed exactly at that hex's position.
        Assert.Equal((Hex(12, 10).GetEnvironment(), Hex(12, 10).GetPosition()), (pine.parent, pine.position));

        Ui<Dropdown>("toolbar/mapType").value = 1;
        var battle = editor.GetBattleMap();
        var marker = battle.GetHex(5, 5).GetComponentInChildren<DraggerController>().transform;
        Drag(battle.GetHex(5, 5).transform.position, battle.GetHex(5, 8).transform.position);
        Drag(battle.GetHex(5, 8).transform.position, new Vector3(-50, 0, -50));
        // A battle marker also moves under its new hex and sits at that hex's position after an
        // off-map drag.
        Assert.Equal((battle.GetHex(5, 8).transform, battle.GetHex(5, 8).transform.position), (marker.parent, marker.position));
    }

    [Fact]
    public void DeleteKeyRemovesTheSelectedObject()
    {
        Load();
        Place("army", Hex(5, 5));
        Click("toolbar/select");
        var army = Hex(5, 5).OccupiedBy;
        Input.PressKey(KeyCode.Delete);
        Engine.Step(2);
        // Delete does nothing while nothing is selected.
        Assert.True(army);
        Tap(Hex(5, 5));
        Input.PressKey(KeyCode.Delete);
        Engine.Step(2);
        Assert.False(army);
        Assert.Null(Hex(5, 5).OccupiedBy);
    }

    [Fact]
    public void SlidersRotateByHexStepsAndScaleEnvironment()
    {
        var editor = Load();
        Place("editorTown", Hex(5, 5));
        Place("pineTree1", Hex(7, 7));
        Click("toolbar/select");
        Tap(Hex(5, 5));
        Ui<Slider>("selection/rotation").value = 100;
        // The rotation is snapped to hex steps of 60 degrees, so 100 becomes 120. The check allows
        // two decimal places.
        Assert.Equal(120, Hex(5, 5).BasedBy.transform.rotation.eulerAngles.y, 2);
        Tap(Hex(7, 7));
        Ui<Slider>("selection/scale").value = 1.5f;
        Assert.Equal(Vector3.one * 1.5f, Hex(7, 7).BasedBy.transform.localScale);
    }

    [Fact]
    public void PlayerSlotsAddOwnAndRemovePlayers()
    {
        var editor = Load();
        Place("editorTown", Hex(5, 5));
        Click("mapInfo/players/add");
        // The first added player is at index 1 and is named Player1.
        var player = editor._players.Player(1);
        Assert.Equal("Player1", player.name);
        // Row 2 of the players panel belongs to this player. Faction option 2 is orcs.
        Canvas.Find("mapInfo/players").GetChild(2).Find("faction").GetComponent<Dropdown>().value = 2;
        Assert.Equal("orcs", player.GetFaction().GetName());
        Canvas.Find("mapInfo/players").GetChild(2).GetComponentInChildren<InputField>().onEndEdit.Invoke("Ann");
        Assert.Equal("Ann", player.name);
        Click("toolbar/select");
        Tap(Hex(5, 5));
        // Owner option 1 is Ann, the renamed player, so the town moves into her towns folder.
        Ui<Dropdown>("selection/owner").value = 1;
        Click("mapInfo/players/add");
        var town = Hex(5, 5).BasedBy.transform;
        Assert.Same(player._towns, town.parent);
        Click("mapInfo/players/Ann/remove");
        // Removing Ann leaves Player2, and her town goes back to the independents.
        Assert.Equal(new[] { "Independents", "Player2" }, editor._players.Select(p => p.name));
        Assert.Same(editor._players._independents._towns, town.parent);
        Click("mapInfo/players/add");
        // The new player takes the name Player1 and index 2, and is listed after Player2, which
        // keeps index 4.
        Assert.Equal(new[] { ("Player2", 4), ("Player1", 2) }, editor._players.Skip(1).Select(p => (p.name, p.GetIndex())));
    }

    [Fact]
    public void SavedWorldMapIsListedAndLoadsBack()
    {
        var editor = Load();
        Paint("terrain/textures/grass", Hex(5, 5));
        Place("editorTown", Hex(5, 5));
        Click("mapInfo/players/add");
        Click("toolbar/select");
        Tap(Hex(5, 5));
        string name = "editorTest" + System.Guid.NewGuid().ToString("N"), folder = Application.dataPath + "/Resources/maps/world/";
        Click("mapInfo/save");
        // Saving with an empty name writes no file named only ".xml".
        Assert.False(File.Exists(folder + ".xml"));
        var independents = editor._players._independents;
        Click("mapInfo/load");
        // Loading with an empty name keeps the same independents object.
        Assert.Same(independents, editor._players.Player(0));
        Ui<InputField>("mapInfo/name").text = name;
        try
        {
            Click("mapInfo/save");
            // The saved map must be found among the world map resources.
            Assert.Contains(Resources.LoadAll<TextAsset>("maps/world"), map => map.name == name);
            Click("mapInfo/M");
            // Switching to size M clears the towns.
            Assert.Equal(0, editor._players._independents._towns.childCount);
            Click("mapInfo/load");
            // Loading restores the 28 size, the grass, the town and both players.
            Assert.Equal((28, TerrainType.GRASS), (editor.GetWorldMap().GetWidth(), Hex(5, 5).GetTerrainType()));
            Assert.IsType<EditorTown>(Hex(5, 5).BasedBy);
            Assert.Equal(new[] { "Independents", "Player1" }, editor._players.Select(p => p.name));
            Ui<Dropdown>("toolbar/mapType").value = 1;
            Ui<Dropdown>("toolbar/mapType").value = 0;
            // Switching to the battle map and back leaves the battle map empty.
            Assert.Equal(0, editor.GetBattleMap().GetWidth());
            Click("mapInfo/load");
            Assert.IsType<EditorTown>(Hex(5, 5).BasedBy);
        }
        finally { File.Delete(folder + name + ".xml"); }
    }

    [Fact]
    public void EveryPaletteObjectAndArmyFacingSurviveSaveAndLoad()
    {
        var editor = Load();
        var palette = Canvas.Find("objects").Cast<Transform>().Select(t => t.name).ToList();
        for (int i = 0; i < palette.Count; i++)
        {
            // Each palette entry gets its own grass patch on a grid 4 hexes apart, five to a row.
            // For example, i = 6 gives (8,8).
            Paint("terrain/textures/grass", Hex(4 + i % 5 * 4, 4 + i / 5 * 4), 2);
            Place(palette[i], Hex(4 + i % 5 * 4, 4 + i / 5 * 4));
        }
        Click("toolbar/select");
        Tap(Hex(8, 4));
        Ui<Slider>("selection/rotation").value = 60;
        Tap(Hex(12, 4));
        // -120 must be saved as 240, as the asserts below check.
        Ui<Slider>("selection/rotation").value = -120;
        string file = Application.dataPath + "/Resources/maps/world/editorPaletteTest.xml";
        Ui<InputField>("mapInfo/name").text = "editorPaletteTest";
        try
        {
            Click("mapInfo/save");
            Click("mapInfo/load");
            // Saving and loading twice checks that a loaded map saves back with all its objects.
            Click("mapInfo/save");
            Click("mapInfo/load");
            // Proxy objects are left out of the count.
            var objects = editor.GetComponentsInChildren<GameObjectController>().Concat(editor._players.GetComponentsInChildren<GameObjectController>()).Where(o => !(o is GameObjectProxy));
            // Random armies load back as plain armies.
            Assert.Equal(palette.Select(n => (n.StartsWith("randomArmy") ? "army" : n) + "Prefab").OrderBy(n => n), objects.Select(o => o.name).OrderBy(n => n));
            Assert.Contains("x=\"8\" y=\"4\" rotation=\"60\"", File.ReadAllText(file));
            Assert.Contains("x=\"12\" y=\"4\" rotation=\"240\"", File.ReadAllText(file));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void SavedBattleMapLoadsBackItsEnvironment()
    {
        var editor = Load();
        Ui<Dropdown>("toolbar/mapType").value = 1;
        Place("pineTree1", editor.GetBattleMap().GetHex(3, 3));
        var spot = editor.GetBattleMap().GetHex(3, 8).transform.position + new Vector3(0.123f, 0, -0.217f);
        // The objects tool is still active, so this tap places a second pine off the hex centre at
        // (3,8). The next tap, with the select tool, selects it.
        Tap(spot);
        Click("toolbar/select");
        Tap(spot);
        Ui<Slider>("selection/scale").value = 0.66f;
        var tree = editor.GetBattleMap().GetHex(3, 8).GetEnvironment().GetChild(0);
        // The tree's offset inside its hex and its 0.66 scale must both come back unchanged after
        // loading.
        var (position, scale) = (tree.localPosition, tree.localScale);
        Ui<InputField>("mapInfo/name").text = "editorBattleTest";
        string file = Application.dataPath + "/Resources/maps/battle/editorBattleTest.xml";
        try
        {
            Click("mapInfo/save");
            Click("menu/newBattleMap");
            // A new battle map has no environment left on (3,3).
            Assert.Equal(0, editor.GetBattleMap().GetHex(3, 3).GetEnvironment().childCount);
            Click("mapInfo/load");
            Assert.Equal("pineTree1Prefab", editor.GetBattleMap().GetHex(3, 3).GetEnvironment().GetChild(0).name);
            tree = editor.GetBattleMap().GetHex(3, 8).GetEnvironment().GetChild(0);
            Assert.Equal((position, scale), (tree.localPosition, tree.localScale));
        }
        finally { File.Delete(file); }
    }
}

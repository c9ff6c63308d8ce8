/*
 * Drives the map editor. It owns a world map and a battle map, and through _mapType it sends
 * placements, brushes, moves and hex lookups to whichever map is active. Building a map of either
 * type first runs Clear, which drops the selection and empties both maps and the players. Screen
 * points become world points through the main camera before any lookup. Saving and loading hand an
 * XmlWriter or XmlNode to the maps and the players.
 */
using UnityEngine;
using System.Xml;

namespace MapEditor {
public class EditorController : MonoBehaviour
{
    /// <summary>
    /// Found in Awake under the children named worldMap and battleMap; Clear empties both.
    /// </summary>
    private EditorWorldMap _worldMap;
    private EditorBattleMap _battleMap;

    private CameraController _camera;
    public GUIController _gui;
    public MainInputController _inputController;
    public PlayersController _players;

    /// <summary>
    /// Set only by CreateWorldMap from the chosen world size and read by HighlightGrid; a battle
    /// map leaves them unchanged.
    /// </summary>
    private int _gridWidth, _gridHeight;
    private MapType _mapType;

    public MapType GetMapType()
    {
        return _mapType;
    }

    /// <summary>
    /// Sets the global game type to Editor first, then finds the child components by name; a
    /// missing child makes Find return null and the following GetComponent throw.
    /// </summary>
    void Awake()
    {
        GameConfiguration._gameType = GameType.Editor;
        _mapType = MapType.WORLD;

        _gridWidth = 0;
        _gridHeight = 0;

        _worldMap = transform.Find("worldMap").GetComponent<EditorWorldMap>();
        _battleMap = transform.Find("battleMap").GetComponent<EditorBattleMap>();

        _camera = transform.Find("camera").GetComponent<CameraController>();

        _inputController.SetUIController(_gui);

        _gui.OnShowMenu();
    }

    public MapController GetMap()
    {
        return _mapType == MapType.WORLD ? _worldMap.GetComponent<MapController>() : _battleMap.GetComponent<MapController>();
    }
    public EditorBattleMap GetBattleMap()
    {
        return _battleMap;
    }
    public EditorWorldMap GetWorldMap()
    {
        return _worldMap;
    }

    /// <summary>
    /// One map is edited at a time, so the map-type dropdown starts a new map of the chosen type.
    /// </summary>
    public void ChangeMapType(MapType type)
    {
        // BATTLE builds its fixed-size battle map at once; any other type clears the editor,
        // records the type and opens the new-map dialog instead of generating anything here.
        if (type == MapType.BATTLE)
            CreateBattleMap();
        else
        {
            Clear();
            _mapType = type;
            ShowNewMapDialog();
        }
    }

  public void CreateWorldMap(WorldMapSize.Enum size)
  {
        Clear();
        _gui.UpdateDropdown(MapType.WORLD);

        WorldMapSize ws = new WorldMapSize(size);
        _gridWidth = ws.getWidth();
        _gridHeight = ws.getHeight();

        _worldMap.Generate(_gridWidth, _gridHeight);

        // The shores set the map range that scales the water texture and fits the frame.
        _worldMap.UpdateGeometry();
        _worldMap.UpdateWaterTexture();
        _worldMap.UpdateWorldFrame();

        // Each new world map gets a fresh Independents player; AddObject makes it the owner of new
        // owned objects, and RemovePlayer gives it a removed player's resources.
        GameObject independentsObject = UnityHelper.CreatePrefab("independentsPrefab", _players.transform, "Independents");
        _players._independents = independentsObject.GetComponent<PlayerController>();

        _mapType = MapType.WORLD;

        _gui.OnShowMapInfo();
  }

  public void CreateBattleMap()
  {
        Clear();
        _gui.UpdateDropdown(MapType.BATTLE);

        // A battle map is always 14 wide and 20 high, following the width-then-height order
        // CreateWorldMap passes to Generate; _gridWidth and _gridHeight keep their old values.
        _battleMap.Generate(14, 20);

        _battleMap.LayoutArmies();

        _mapType = MapType.BATTLE;

        _battleMap.ResetHighlight();

  }

  /// <summary>
  /// Walks every world-map hex within _gridWidth by _gridHeight, passing GetHex the row (y) before
  /// the column (x); true applies highlight 0 and false resets it.
  /// </summary>
  void HighlightGrid(bool highlight)
  {
        for (int y = 0; y < _gridHeight; y++)
        {
            for (int x = 0; x < _gridWidth; x++)
            {
                HexagonController hex = _worldMap.GetHex(y, x);
                if (highlight)
                {
                    hex.Highlight(0);
                }
                else
                {
                    hex.ResetHighlight();
                }
            }
        }
  }

  /// <summary>
  /// Hex-aligned objects get a whole sixth of a turn and others any whole degree: the int
  /// Random.Range(0, 6) yields 0 to 5, so a roll of 4 gives 240 degrees, while Random.Range(0, 360)
  /// yields 0 to 359. With randomRotation false the prefab rotation is kept.
  /// </summary>
  void SetRotation(GameObject o, bool randomRotation)
  {
        if (randomRotation)
        {
            float angle = EditorHelper.NeedHexAlign(o) ? Random.Range(0, 6) * 60f : Random.Range(0, 360);
            o.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
        }
  }

  GameObject GetField(GameObject hexagon)
  {
        GameObjectController goc = hexagon.GetComponent<GameObjectController>();
        if (goc != null)
        {
            return goc.GetField();
        }

        return hexagon;
  }

  /// <summary>
  /// Returns null when no hexagon of the active map lies under the screen point.
  /// </summary>
  public HexagonController GetHexagonObject(Vector3 screenPos)
  {
        MapController mapController = _mapType == MapType.WORLD ? _worldMap.GetComponent<MapController>() : _battleMap.GetComponent<MapController>();
      Vector3 position = MapController.GetWorldPosition(_camera._mainCamera, screenPos);
      GameObject hexagon = mapController.GetHexagonObject(position);

        return hexagon ? hexagon.GetComponent<HexagonController>() : null;
  }

  /// <summary>
  /// Registers the object with the hex, then puts it at the hex centre if it must align to hexes,
  /// or at the exact clicked world point if not.
  /// </summary>
  void AddEnvironment(EnvironmentController environment, GameObject hexagon, Vector3 worldPosition)
  {
        HexagonController hexController = hexagon.GetComponent<HexagonController>();
        hexController.AddEnvironment(environment.gameObject, true);
        environment.transform.position = environment.NeedHexAlignPosition() ? hexController.transform.position : worldPosition;
  }

  /// <summary>
  /// Reached only on a world map, because CreateInstance rejects everything except environment on
  /// battle maps.
  /// </summary>
  void AddPlace(PlaceController place, GameObject hexagon)
  {
      hexagon = GetField(hexagon);

        GetWorldMap().AddPlace(place);
        place.SetField(hexagon, false);
  }

  void AddResource(ResourceController resource, GameObject hexagon, Vector3 worldPosition)
  {
      hexagon = GetField(hexagon);

        GetWorldMap().AddResource(resource);
        resource.SetField(hexagon, false);
  }

  /// <summary>
  /// Here prefab is the new instance that CreateInstance passes in. Armies compete for the hex's
  /// OccupiedBy slot and all other types for BasedBy. An existing occupant is destroyed and its own
  /// field is reused, so the new object takes over its predecessor's exact field.
  /// </summary>
  void AddObject(GameObject prefab, ObjectType type, GameObject hexagon)
  {
        HexagonController hexController = hexagon.GetComponent<HexagonController>();
        GameObjectController occupant = type == ObjectType.ARMIES ? hexController.OccupiedBy : hexController.BasedBy;
        if (occupant)
        {
            hexagon = occupant.GetField();
          Destroy(occupant.gameObject);
        }

        GameObjectController goc = prefab.GetComponent<GameObjectController>();
        if (goc)
        {
            goc.SetField(hexagon, false);
        }

        OwnedObjectController ooc = prefab.GetComponent<OwnedObjectController>();
        if (ooc)
        {
            ooc.SetOwner(_players._independents);
        }
  }

  /// <summary>
  /// Instantiates the prefab at the clicked point and routes it by component: environment, then
  /// resource, then place, else a generic object. An object with several of these components is
  /// handled by the first match.
  /// </summary>
  public GameObject CreateInstance(GameObject prefab, ObjectType type, Vector3 pos, bool randomRotation)
  {
        MapController mapController = _mapType == MapType.WORLD ? _worldMap.GetComponent<MapController>() : _battleMap.GetComponent<MapController>();
        Vector3 position = GetWorldPosition(pos);
        GameObject newObject = GameObject.Instantiate(prefab);
        // Copying the prefab name drops the (Clone) suffix that Instantiate adds.
        newObject.name = prefab.name;
        SetRotation(newObject, randomRotation);

      // For a random army, newObject is replaced by what Decompose hands back, so every check
      // below applies to that result.
      RandomArmyController raController = newObject.GetComponent<RandomArmyController>();
      if( raController )
      {
         raController.Decompose( out newObject );
      }

      // Clicking outside the grid destroys the new instance and returns null, so callers must
      // check for null. A battle map holds only environment.
      GameObject hexagon = mapController.GetHexagonObject(position);
      if (hexagon == null || (_mapType == MapType.BATTLE && !newObject.GetComponent<EnvironmentController>()))
      {
         Destroy(newObject);
         return null;
      }

      EnvironmentController environmentController = newObject.GetComponent<EnvironmentController>();
      ResourceController resourceController = newObject.GetComponent<ResourceController>();
      PlaceController placeController = newObject.GetComponent<PlaceController>();

      if (environmentController)
      {
         AddEnvironment(environmentController, hexagon, position);
      }
      else if( resourceController )
      {
         AddResource(resourceController, hexagon, position);
      }
      else if( placeController )
      {
         AddPlace(placeController, hexagon);
      }
      else
      {
         AddObject(newObject, type, hexagon);
      }

        return newObject;
  }

  /// <summary>
  /// Rebinds a dragged object to the hex under worldPosition. Off the grid it falls back to
  /// originHexagon and that hex's position, so a drop outside the map puts the object back. A
  /// GameObjectController takes precedence over a DraggerController for the rebind.
  /// </summary>
  public void MoveObject(GameObject movingObject, GameObject originHexagon, Vector3 worldPosition)
  {
        MapController mapController = _mapType == MapType.WORLD ? _worldMap.GetComponent<MapController>() : _battleMap.GetComponent<MapController>();
        GameObject newPosHexagon = mapController.GetHexagonObject(worldPosition);

        GameObjectController goc = movingObject.GetComponent<GameObjectController>();
        DraggerController dragController = movingObject.GetComponent<DraggerController>();
        if (newPosHexagon == null)
        {
            newPosHexagon = originHexagon;
            worldPosition = originHexagon.GetComponent<HexagonController>().GetPosition();
        }
        if (goc)
        {
            goc.SetField(newPosHexagon, false);
        }
        else if (dragController)
        {
            dragController.SetHexagon(newPosHexagon);
        }

        // Environment objects are reparented under the target hex's environment transform;
        // hex-aligned ones keep their current position here, and free ones take the drop point.
        EnvironmentController environmentController = movingObject.GetComponent<EnvironmentController>();
        if (environmentController)
        {
            HexagonController hexController = newPosHexagon.GetComponent<HexagonController>();
            environmentController.transform.SetParent(hexController.GetEnvironment());
            if (!environmentController.NeedHexAlignPosition())
            {
                movingObject.transform.position = worldPosition;
            }
        }
  }

  /// <summary>
  /// Raycasts from the screen point and accepts only colliders whose tag contains Target. The hit
  /// object's parent must exist. When that parent has an OwnedObjectController, the parent is
  /// returned instead of the hit object; a miss returns null.
  /// </summary>
  public GameObject SelectTarget(Vector3 pos)
  {
        Ray ray = _camera._mainCamera.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.tag.Contains("Target"))
        {
            var targetCollider = hit.collider.gameObject;
            OwnedObjectController ooc = targetCollider.transform.parent.GetComponent<OwnedObjectController>();
            return ooc ? ooc.gameObject : targetCollider;
        }
      return null;
  }

  public void PaintTerrain(TerrainType type, int brushSize, Vector3 position)
  {
        Vector3 worldPosition = GetWorldPosition(position);

        if (_mapType == MapType.WORLD)
        {
            _worldMap.PaintTerrain(type, brushSize, worldPosition);
        }
        else
        {
            _battleMap.PaintTerrain(type, brushSize, worldPosition);
        }
  }

  public void EraseEnvironment(int brushSize, Vector3 position)
  {
        Vector3 worldPosition = GetWorldPosition(position);
        MapController mapController = _mapType == MapType.WORLD ? (MapController)_worldMap : _battleMap;
        // An off-grid point erases nothing; otherwise environment is removed on each hex
        // ForHexesAround visits within brushSize.
        GameObject hexagon = mapController.GetHexagonObject(worldPosition);
        if (!hexagon)
            return;

        HexagonController centerHexagon = hexagon.GetComponent<HexagonController>();
        mapController.ForHexesAround<HexagonController>(centerHexagon, brushSize, delegate (HexagonController hex)
            {
                hex.RemoveEnvironment();
                return false;
            });
  }

  public void PaintTrees(int brushSize, Vector3 position)
  {
        Vector3 worldPosition = GetWorldPosition(position);

        if (_mapType == MapType.WORLD)
        {
            _worldMap.PaintTrees(brushSize, worldPosition);
        }
  }

  public Vector3 GetWorldPosition(Vector3 position)
  {
      return MapController.GetWorldPosition(_camera._mainCamera, position);
  }

  public Vector3 GetScreenSpacePosition(Vector3 worldPosition)
  {
        return _camera._mainCamera.WorldToScreenPoint(worldPosition);
  }

  public void ShowNewMapDialog()
  {
        _gui.OnHideMenu();
        _gui._mapInfo.Show(true);
  }

  static void SetAttr(XmlDocument document, XmlNode node, string attrName, string value)
  {
        XmlAttribute attr = document.CreateAttribute(attrName);
        attr.Value = value;
        node.Attributes.Append(attr);
  }

  /// <summary>
  /// Builds a player the same way loading does: a detached player element holding name, id, faction
  /// and color is passed to Deserialize against the world map. The index fills three fields, so
  /// index 3 gives name Player3, id 3 and color 3.
  /// </summary>
  public PlayerController AddPlayer(Faction faction, int index)
  {
        // The default name uses the index, so the first added player is named "Player1".
        string name = "Player" + index.ToString();
        GameObject newPlayerObj = UnityHelper.CreatePrefab("playerPrefab", _players.transform);
        PlayerController newPlayer = newPlayerObj.GetComponent<PlayerController>();
        XmlDocument doc = new XmlDocument();
        XmlNode node = doc.CreateElement("player");
        SetAttr(doc, node, "name", name);
        SetAttr(doc, node, "id", index.ToString());
        SetAttr(doc, node, "faction", faction.GetName());
        SetAttr(doc, node, "color", index.ToString());
        newPlayer.Deserialize(node, _worldMap);

        _gui.OnPlayersChanged();

        return newPlayer;
  }

  /// <summary>
  /// Hands the player's resources to Independents before destroying it. Destroy takes effect only
  /// at frame end, so detaching first means the players transform no longer lists the player when
  /// the GUI refreshes below.
  /// </summary>
  public void RemovePlayer(PlayerController player)
  {
        foreach (Transform child in _players.transform)
        {
            PlayerController childPlayer = child.GetComponent<PlayerController>();
            if (player == childPlayer)
            {
                childPlayer.ReleaseResources(_players._independents);
                childPlayer.transform.SetParent(null);
                GameObject.Destroy(childPlayer.gameObject);
          }
        }

        _gui.OnPlayersChanged();
  }

  public void Clear()
  {
        // Nothing of the old map stays selected.
        _gui._selection.SetTarget(null);
        _worldMap.Clear();
        _battleMap.Clear();
        _players.Clear();
  }

  /// <summary>
  /// Writes one worldMap element: the GUI map name as an attribute, then the players, then the map
  /// itself under the name passed in, which can differ from the GUI name.
  /// </summary>
  public void SaveWorldMap(XmlWriter writer, string name)
  {
        writer.WriteStartElement("worldMap");
        writer.WriteAttributeString("name", _gui._mapInfo.GetMapName());
        _players.Serialize(writer);
        _worldMap.SetName(name);
        _worldMap.Serialize(writer);
        _worldMap.SaveTerrainTexture();
        writer.WriteEndElement();
    }

    public void SaveBattleMap(XmlWriter writer)
    {
        writer.WriteStartElement("battleMap");
        _battleMap.Serialize(writer);
        writer.WriteEndElement();
    }

  /// <summary>
  /// The map is read before the players because players deserialize against _worldMap. Both
  /// children are found by name, so their order in the file does not matter, and a missing name
  /// attribute falls back to the null default.
  /// </summary>
  public void LoadWorldMap(XmlNode node)
  {
        _worldMap.Deserialize(node.SelectSingleNode("map"));
        _players.Deserialize(node.SelectSingleNode("players"), _worldMap);
        _players.SetVisibility(_worldMap);
        _mapType = MapType.WORLD;
        _gui.UpdateDropdown(MapType.WORLD);
        _gui._mapInfo.SetMapName(XmlHelper.GetAttr(node, "name", null));
        _gui.OnLoadMap();
  }

  public void LoadBattleMap(XmlNode node)
  {
        _battleMap.Deserialize(node.SelectSingleNode("map"));
        _mapType = MapType.BATTLE;
        _gui.UpdateDropdown(MapType.BATTLE);
  }
}
}

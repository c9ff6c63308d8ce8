/*
 * WorldHexagonController is one world-map hex. It handles terrain type and style, height offsets,
 * shore and domain border meshes, per-player visibility bits, passability, one-shot triggers and
 * XML save and load. Domain ownership goes to the player who is closer by domain distance, and
 * independents leave the hex unowned. Visibility is a bitmask indexed by player. Only a human
 * player's bit decides whether the hex object is shown, and every visibility update also redraws
 * the domain borders of this hex and its neighbours. An optional proxy can replace one neighbour
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine;

public class WorldHexagonController : HexagonController 
{
  /// <summary>
  /// This is a bitmask with one bit per player index.
  /// </summary>
  private int _visibility;
  private TerrainType _terrainType;
  private string _style = string.Empty;

  private PlayerController _domainOwner;
  private int _domainFlags;

  private ArmyController _guardedBy; // Used when army moves and aggregate an enemy army

  private List<Trigger> _triggers = new List<Trigger>();

  public Transform _paths;
  public GameObject _terrain;
  public MeshFilter _terranShore;
  public MeshFilter _shore;
  public MeshFilter _domain;
  public WorldMapController _worldMap;

  /// <summary>
  /// The proxy pairs a neighbour index with the hex that replaces that neighbour.
  /// </summary>
  private Tuple<int, WorldHexagonController> _proxy;


  public WorldHexagonController()
  {
  }

  public void SetProxy(int index, WorldHexagonController proxy)
  {
    _proxy = new Tuple<int, WorldHexagonController>(index, proxy);
  }


  public ArmyController GuardedBy
  {
    get { return _guardedBy; }
    set { _guardedBy = value; }
  }

  public void SetWorldMap(WorldMapController map)
  {
    _worldMap = map;
  }

  public WorldMapController GetWorldMap()
  {
    return _worldMap;
  }

  public override bool IsWater()
  {
    return _terrainType == TerrainType.WATER;
  }

  /// <summary>
  /// Water can be passed only by a unit with MoveOnWater, or when a bridge or ship is based on the
  /// hex. A human-owned unit cannot path into hexes its owner has not seen. A living guard blocks
  /// the hex unless combat is allowed. Only after these checks does the base rule decide.
  /// </summary>
  public override bool CanPassThrough(MovingUnitController unit = null, bool allowCombat = false)
  {
    if (IsWater())
    {
      bool canMoveOn  = false;
      GameObjectController basedBy = BasedBy;
      if (unit && unit.HasPassive<MoveOnWater>())
      {
        canMoveOn = true;
      }
      else if (basedBy && basedBy.GetComponent<BridgeController>() != null)
      {
        canMoveOn = true;
      }
      else if (basedBy && basedBy.GetComponent<ShipController>() != null)
      {
        canMoveOn = true;
      }

      if (!canMoveOn)
      {
        return false;
      }
    }

    if (unit && unit.GetOwner() && unit.GetOwner().IsHuman() && !IsVisible(unit.GetOwner()))
    {
      return false;
    }

    if (!allowCombat && _guardedBy && !_guardedBy.IsDead())
    {
      return false;
    }

    return base.CanPassThrough(unit, allowCombat);
  }
  

  private void UpdateTerrainMaterial()
  {
    Material material = _worldMap.GetTerrainMaterial(_terrainType, _style);
    MeshRenderer meshRenderer = _terrain.GetComponent<MeshRenderer>();
    meshRenderer.material = material;
  }

  public TerrainType GetTerrainType()
  {
    return _terrainType;
  }

  public void SetType(TerrainType type)
  {
    _terrainType = type;
    UpdateTerrainMaterial();
    // Changing the type can change the height offset from GetPosition, so the hex is moved again.
    // The domain overlay is then pinned to y = 0, which keeps it level regardless of the terrain
    // offset.
    transform.position = GetPosition();
    _domain.transform.position = new Vector3(_domain.transform.position.x, 0.0f, _domain.transform.position.z);
  }

  public void SetStyle(string style)
  {
    _style = style;
    UpdateTerrainMaterial();
  }

  public void UpdateGeometry()
  {
    // Both values are neighbour masks: one marks land-to-water edges, the other marks edges
    // between grass and non-grass. Random.Range(0, 2) picks shore variant 0 or 1.
    int shoreIndex = _worldMap.GetNeighbours(this, (hexagon, neighbour) => !hexagon.IsWater() && neighbour.IsWater());
    int grassShoreIndex = _worldMap.GetNeighbours(this, (hexagon, neighbour) => hexagon._terrainType == TerrainType.GRASS && neighbour._terrainType != TerrainType.GRASS);
    _shore.mesh       = MeshFactory.GetRoundMesh(_worldMap._shores[UnityEngine.Random.Range(0, 2)], shoreIndex);
    _terranShore.mesh = MeshFactory.GetRoundMesh(_worldMap._grassShore, grassShoreIndex);
  }

  public override Vector3 GetPosition()
  {
    Vector3 position = base.GetPosition();
    if (IsWater())
    {
      // Water sits 0.2 lower and sand sits 0.07 lower than the base position.
      position -= new Vector3(0, 0.2f, 0);
    }
    else if (_terrainType == TerrainType.SAND)
    {
      position -= new Vector3(0, 0.07f, 0);
    }
    return position;
  }

  public PlayerController GetDomainOwner()
  {
    return _domainOwner;
  }

  // Hex goes to contest of domains from cities. Fight for it
  public void SetDomain(PlayerController player)
  {
    if (_domainOwner != player)
    {
      // The hex changes hands only when it has no owner yet or the new player's domain distance is
      // smaller. Equal distances keep the current owner.
      if (!_domainOwner || player.GetDomainDistance(transform.position) < _domainOwner.GetDomainDistance(transform.position))
      {
        _domainOwner = player.IsIndependents() ? null : player;
        // Setting the cached mask to -1 discards the old value, so UpdateDomain cannot skip the
        // rebuild by matching it.
        _domainFlags = -1;
      }
    }
  }

  public void UpdateDomain(bool recursive)
  {
    // Unowned and independent hexes keep whatever domain mesh they already have.
    if (!_domainOwner || _domainOwner.IsIndependents())
      return;

    // Borders are drawn toward neighbours that are hidden or owned by someone else.
    int domainIndex = _worldMap.GetNeighbours(this, (hexagon, neighbour) => !neighbour.gameObject.activeSelf || hexagon.GetDomainOwner() != neighbour.GetDomainOwner());
    if (recursive)
    {
      // Neighbours are refreshed with recursive set to false, so the update spreads only one ring
      // and does not recurse without end.
      _worldMap.ForHexesAround(this, 1, hex => { hex.UpdateDomain(false); return false; });
    }

    // This runs after the neighbour pass, so neighbours are refreshed even when this hex's mask
    // has not changed.
    if (_domainFlags == domainIndex)
      return;

    _domainFlags = domainIndex;
    _domain.mesh = DomainFactory.Create(_worldMap._domains, _domainFlags);
    _domain.GetComponent<MeshRenderer>().material.SetColor("_color", _domainOwner.GetColor());
  }

  public bool IsVisible(PlayerController player)
  {
    return UnityHelper.HasFlag(_visibility, (byte)player.GetIndex());
  }

  public void SetVisibility(PlayerController player, bool visible, bool update, bool recursive)
  {
    byte bit = (byte)player.GetIndex();
    if (visible)
    {
      UnityHelper.SetFlag(ref _visibility, bit);
    }
    else
    {
      UnityHelper.ClearFlag(ref _visibility, bit);
    }

    if (update)
    {
      UpdateVisibility(player);
    }

    // The object based on this hex receives the same visibility change.
    if (recursive && _basedBy)
    {
      _basedBy.SetVisibility(player, visible, update);
    }
  }

  public void UpdateVisibility(PlayerController player)
  {
    bool prevVisibleState = gameObject.activeSelf;
    // AI visibility changes only the bits. Debug mode shows every hex to a human player.
    if (player.IsHuman())
    {
      GameController game = GameController.GetInstance();
      if (UnityHelper.HasFlag(_visibility, (byte)player.GetIndex()))
      {
        SetVisible(true);
      }
      else if (game._debugMode)
      {
        SetVisible(true);
      }
      else
      {
        SetVisible(false);
      }
    }

    // Borders depend on whether neighbours are active, so a change in visibility requires
    // redrawing them.
    UpdateDomain(true);

    // The popup effect plays only when the hex changes from hidden to shown.
    if (!prevVisibleState && gameObject.activeSelf)
    {
      FX.IntervalEffect.Create<FX.PopupEffect>(gameObject);
    }
  }

  public override HexagonController FindNeighbour(int index, bool ignoreProxy = true)
  {
    // The proxy is used only when the caller asks for it, because ignoreProxy defaults to true.
    if (!ignoreProxy && _proxy != null && index == _proxy.First)
    {
      return _proxy.Second;
    }

    return base.FindNeighbour(index, ignoreProxy);
  }

  // Triggers are actions on step on hex
  public void AddTrigger(XmlNode node)
  {
    string type = XmlHelper.GetAttr(node, "type");
    // Only "tutorial" triggers are created, and other types are dropped.
    if (type == "tutorial")
    {
      _triggers.Add(Trigger.Create<TutorialTrigger>(node, _worldMap));
    }
  }

  // Executed on OnMove
  public bool CheckTriggersOnMove(ArmyController movingArmy)
  {
    // At most one trigger fires per call. The scan starts from the last trigger added, and the
    // trigger that fires is removed, so each trigger runs once.
    for (int i = _triggers.Count - 1; i >= 0; --i)
    {
      var trigger = _triggers[i];
      if (trigger.Check(this, movingArmy))
      {
        trigger.Execute(movingArmy);
        _triggers.Remove(trigger);
        return true;
      }
    }
    return false;
  }

  // Serialization
  public override void Serialize(XmlWriter writer)
  {
    writer.WriteStartElement("hexagon");
    writer.WriteAttributeString("type", ((int)_terrainType).ToString());
    writer.WriteAttributeString("style", _style);
    writer.WriteAttributeString("visibility", _visibility.ToString());
    base.Serialize(writer);
    writer.WriteEndElement();
  }

  protected override string GetBaseFolder()
  {
    return "worldMap";
  }

  public override void Deserialize(XmlNode node)
  {
    // The style must be set before SetType, because SetType applies the material using the current
    // style. Visibility is only loaded here; UpdateVisibility is not called.
    _style = XmlHelper.GetAttr(node, "style");
    this.SetType((TerrainType)XmlHelper.GetAttrInt(node, "type", 0));
    _visibility = XmlHelper.GetAttrInt(node, "visibility", 0);

    base.Deserialize(node);
  }
}

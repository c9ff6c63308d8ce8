/*
 * Holds one hex tile of a map: its grid coordinates, its map, an "environment" child transform for
 * placed objects, the unit standing on it and the object it is based by. When a based-by object is
 * present, it decides passability, ranged blocking and altitude. Otherwise the environment
 * children are scanned. FindNeighbour uses offset rows in which odd rows sit half a cell to the
 * right. Serialize writes the coordinates and each environment child, and Deserialize rebuilds
 * those children from prefabs through AddEnvironment. Awake must run before anything touches
 * _environment, and SetMap before FindNeighbour or MoveCost.
 */
using UnityEngine;
using System.Xml;

public class HexagonController : MonoBehaviour
{
    protected MapController _map;
    protected int _altitudeLevel;
    public int _gridPositionX;
    public int _gridPositionY;

    public Transform _environment;

    public GameObjectController _occupiedBy;
    protected GameObjectController _basedBy;

    public GameObjectController OccupiedBy { get { return _occupiedBy; } set { _occupiedBy = value; } }
    /// <summary>
    /// A GameObjectProxy is resolved to its _master, so every query below works on the master
    /// object. The setter and SetVisible use the raw stored value.
    /// </summary>
    public GameObjectController BasedBy { get { var proxy = _basedBy as GameObjectProxy; return (proxy != null) ? proxy._master : _basedBy; } set { _basedBy = value; } }
    
    public virtual bool IsWater() { return false; }


    /// <summary>
    /// Adds the based-by object's level to the tile's own level: own 1 plus a building at 2 gives
    /// 3.
    /// </summary>
    public int GetAltitudeLevel() { return _altitudeLevel + ((BasedBy != null) ? BasedBy.GetAltitudeLevel() : 0); }
    public void SetAltitudeLevel(int val) { _altitudeLevel = val; }
    /// <summary>
    /// Ignores _altitudeLevel entirely and is 0 when nothing is based here.
    /// </summary>
    public float GetAltitude() { return (BasedBy != null) ? BasedBy.GetAltitude() : 0.0f; }

    public virtual void Awake()
    {
        // The tile prefab is expected to have a child named "environment". IsBlocked,
        // BlocksRangedAttacks, Serialize and RemoveEnvironment all iterate it.
        _environment = transform.Find("environment");
    }

    public virtual Vector3 GetPosition()
    {
        // Keeps the tile's x and z and replaces y with the based-by altitude.
        return new Vector3(transform.position.x, GetAltitude(), transform.position.z);
    }
    
    public virtual int MoveCost(UnitStats unit)
    {
        return _map.HexMoveCost();
    }

    public virtual bool IsBlocked(GameObjectController unit = null)
    {
        // Something is build here
        if (BasedBy != null)
            return BasedBy.Blocks(this); 

        // Direct environment on the tile
        foreach (Transform item in _environment)
        {
            EnvironmentController e = item.GetComponent<EnvironmentController>();

            // Children without an EnvironmentController are skipped.
            if (e && e.IsObstacle())
                return true;
        }

        // This tile can be passed
        return false;
    }

    public virtual bool BlocksRangedAttacks()
    {
        // Same precedence as IsBlocked: a based-by object overrides the environment.
        if (BasedBy != null)
            return BasedBy.BlocksRanged(this); 

        // Direct environment on the tile
        foreach (Transform item in _environment)
        {
            EnvironmentController e = item.GetComponent<EnvironmentController>();

            if (e && e.BlocksRangedAttacks())
                return true;
        }

        // This tile can be passed
        return false;
    }

    /// <summary>
    /// Obstacles are checked before occupants. With allowCombat true, an occupied tile counts as
    /// passable, and the occupant is not asked.
    /// </summary>
    public virtual bool CanPassThrough(MovingUnitController unit = null, bool allowCombat = false)
    {
        // Is blocked by source material
        if (IsBlocked(unit)) 
            return false;

        // Is occupied by friend/enemy unit - allow pass
        if (!allowCombat && _occupiedBy)
            return _occupiedBy.CanPassThrough(unit);

        // Free to pass otherwise
        else
            return true;
    }

    /// <summary>
    /// The unit is not passed to IsBlocked, and any occupant, friendly or not, prevents ending
    /// here.
    /// </summary>
    public virtual bool CanEndOn(GameObjectController unit = null)
    {
        // Is based by a source material
        if (IsBlocked())
            return false; 

        // Is occupied by unit/tower
        return (_occupiedBy == null); 
    }

    public void SetGridPosition(int x, int y)
    {
        _gridPositionX = x;
        _gridPositionY = y;
    }

    public int     GetX() { return _gridPositionX; }
    public int     GetY() { return _gridPositionY; }
    public int2    GetCoords()
    {
        return new int2(_gridPositionX, _gridPositionY);
    }

    public MapController GetMap() { return _map; }
    public void  SetMap(MapController map) { _map = map; }
    public Transform GetEnvironment() { return _environment; }

    public void AddEnvironment(GameObject environment, bool keepWorldPosition = true)
    {
        environment.transform.SetParent(_environment, keepWorldPosition);

        GameObjectController fld = environment.GetComponent<GameObjectController>();
        if (fld != null)
        {
            // Environment objects that carry a GameObjectController are linked back to this tile
            // as their field.
            fld.SetField(gameObject, false);
        }
    }

    public void RemoveEnvironment()
    {
        foreach (Transform item in _environment.transform)
        {
            // Unity destroys these at the end of the frame, so the children are still present
            // until then.
            Destroy(item.gameObject);
        }
    }

    public virtual void Highlight(int distance)
    {
    }

    public virtual void ResetHighlight()
    {
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
        
        // The occupant is shown or hidden together with the tile.
        if (_occupiedBy)
            _occupiedBy.SetVisible(visible);

        // A based-by object that is environment is left alone; any other follows the tile's
        // visibility.
        bool isEnv = _basedBy && _basedBy.GetComponent<EnvironmentController>() != null;
        if (_basedBy && !isEnv)
        {
            _basedBy.SetVisible(visible);
        }
    }

    public virtual HexagonController FindNeighbour(int i, bool ignoreProxy = true)
    {
        int2 neighbour = FindNeighbour(_gridPositionX, _gridPositionY, i);
                
        // Returns null outside the map, and callers must handle that.
        if (neighbour.x < 0 || neighbour.y < 0 || neighbour.x >= _map.GetWidth() || neighbour.y >= _map.GetHeight())
        {
            return null;
        }

        return _map.GetHex(neighbour.x, neighbour.y);
    }

    /// <summary>
    /// Directions 0 to 5 run clockwise from top-right. Starting from (3,4), an even row, direction
    /// 0 gives (3,5); starting from (3,5), an odd row, it gives (4,6). Any other i returns the
    /// input cell unchanged.
    /// </summary>
    static public int2 FindNeighbour(int x, int y, int i)
    {
        bool odd = (y % 2) == 1;

        if (i == 0)          // TOP-RIGHT
        {
            x += odd ? 1 : 0; y++; 
        }
        else if (i == 1)    // RIGHT
        {
            x += 1;
        }
        else if (i == 2)    // BOT-RIGHT
        {
            x += odd ? 1 : 0; y--; 
        }
        else if (i == 3)     // BOT_LEFT
        {
            x += odd ? 0 : -1; y--;
        }
        else if (i == 4)    // LEFT
        {
            x += -1; 
        }
        else if (i == 5)    // TOP_LEFT
        {
            x += odd ? 0 : -1; y++;
        }

        return new int2(x,y);
    }

    public virtual void Serialize(XmlWriter writer)
    {
        writer.WriteAttributeString("x", _gridPositionX.ToString());
        writer.WriteAttributeString("y", _gridPositionY.ToString());

        foreach (Transform item in _environment)
        {
            writer.WriteStartElement("environment");
            writer.WriteAttributeString("name", item.name);
            // Position and scale are written in full ("R"; the plain Vector3.ToString rounds to one
            // decimal), and Deserialize reads them back through XmlHelper.GetAttrVector3.
            writer.WriteAttributeString("position", item.transform.localPosition.ToString("R"));
            // Only the Y angle is stored, matching the AngleAxis around Vector3.up used in
            // Deserialize.
            writer.WriteAttributeString("rotation", item.localRotation.eulerAngles.y.ToString());
            writer.WriteAttributeString("scale", item.localScale.ToString("R"));
            writer.WriteEndElement();
        }
    }

    protected virtual string GetBaseFolder()
    {
        // With the base empty string, the prefab path starts with "/".
        return string.Empty;
    }

    public virtual void Deserialize(XmlNode node)
    {
        foreach (XmlNode item in node.ChildNodes)
        {
            if (item.Name == "environment")
            {
                string name = XmlHelper.GetAttr(item, "name");
                // The prefab path is folder/type/name, and type defaults to "environment".
                string envType = XmlHelper.GetAttr(item, "type", "environment");
                GameObject env = UnityHelper.CreatePrefab(GetBaseFolder() + "/" + envType + "/" + name, null, name);

                // A prefab that fails to load is skipped without error.
                if (env == null) continue;

                float rotation = XmlHelper.GetAttrFloat(item, "rotation");
                // Rotation and position are set before parenting. Because AddEnvironment is called
                // with keepWorldPosition false, they end up relative to _environment.
                env.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);
                env.transform.localPosition = XmlHelper.GetAttrVector3(item, "position");
                AddEnvironment(env, false);

                Vector3 scale = XmlHelper.GetAttrVector3(item, "scale");
                // An all-zero scale is treated as absent, and the prefab's own scale is kept.
                if (scale != Vector3.zero)
                {
                    env.transform.localScale = scale;
                }
            }
        }
    }
}

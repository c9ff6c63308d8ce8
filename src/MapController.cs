using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Hex grid of a map: pointy hexes in rows, odd rows shifted right by half a hex (see the drawing
/// in WorldMapController.cs and HexagonController.FindNeighbour). Cube coordinates are (q, -q-r, r).
/// </summary>
public class MapController : MonoBehaviour {
	protected int _width;
	protected int _height;
	protected HexagonController[,] _grid = new HexagonController[0, 0];
	private float _radius = 0.5f;
	private List<HexagonController> _highlighted = new List<HexagonController>();
	private MeshFilter _range;

	public int NumNeighbours { get { return 6; } }
	// ---------------------------------------------------------------------------
	public virtual void Awake() {
	}
	// ---------------------------------------------------------------------------
	public virtual void Generate(int width, int height) {
	}
	// ---------------------------------------------------------------------------
	// Hex centres sit radius*1.732 apart in a row and radius*1.5 between rows (0.866 x 0.75).
	protected void GenerateHexagonGrid<T>(GameObject prefab, int width, int height, float radius, Action<T> init) where T : HexagonController {
		_width = width;
		_height = height;
		_radius = radius;
		_grid = new HexagonController[width, height];
		for(int y=0; y<height; y++) {
			for(int x=0; x<width; x++) {
				T hex = Instantiate(prefab, transform).GetComponent<T>();
				hex.name = "hex" + x + "_" + y;
				hex.transform.localPosition = GetHexPosition(x, y);
				hex.SetMap(this);
				hex.SetGridPosition(x, y);
				init(hex);
				_grid[x,y] = hex;
			}
		}
	}
	// ---------------------------------------------------------------------------
	public virtual void Clear() {
		foreach(HexagonController hex in _grid) {
			Destroy(hex.gameObject);
		}
		_grid = new HexagonController[0, 0];
		_width = _height = 0;
		_highlighted.Clear();
	}
	// ---------------------------------------------------------------------------
	public int GetWidth() {
		return _width;
	}
	// ---------------------------------------------------------------------------
	public int GetHeight() {
		return _height;
	}
	// ---------------------------------------------------------------------------
	public virtual int HexMoveCost() {
		return 1;
	}
	// ---------------------------------------------------------------------------
	Vector3 GetHexPosition(int x, int y) {
		return new Vector3((x + (y & 1) * 0.5f) * _radius * 1.732f, 0, y * _radius * 1.5f);
	}
	// ---------------------------------------------------------------------------
	// Corner 0 is the top (+z) one, then clockwise, so edge i (corners i and i+1) faces neighbour i.
	public Vector2 GetHexagonVertexPosition(int x, int y, int corner) {
		Vector3 center = GetHexPosition(x, y);
		float angle = (90 - 60 * corner) * Mathf.Deg2Rad;
		return new Vector2(center.x + _radius * Mathf.Cos(angle), center.z + _radius * Mathf.Sin(angle));
	}
	// ---------------------------------------------------------------------------
	public HexagonController GetHex(int x, int y) {
		return (x >= 0 && y >= 0 && x < _width && y < _height) ? _grid[x,y] : null;
	}
	// ---------------------------------------------------------------------------
	public HexagonController GetHex(int2 coords) {
		return GetHex(coords.x, coords.y);
	}
	// ---------------------------------------------------------------------------
	// The hex whose centre is nearest in the ground plane, or null farther than a radius from any.
	public HexagonController GetHex(Vector3 position) {
		position -= transform.position;
		position.y = 0;
		HexagonController best = null;
		float bestDistance = _radius;
		int row = Mathf.RoundToInt(position.z / (_radius * 1.5f));
		for(int y=row-1; y<=row+1; y++) {
			HexagonController hex = GetHex(Mathf.RoundToInt(position.x / (_radius * 1.732f) - (y & 1) * 0.5f), y);
			float distance = hex ? Vector3.Distance(GetHexPosition(hex.GetX(), y), position) : bestDistance;
			if(distance < bestDistance) {
				best = hex;
				bestDistance = distance;
			}
		}
		return best;
	}
	// ---------------------------------------------------------------------------
	public GameObject GetHexagonObject(Vector3 position) {
		HexagonController hex = GetHex(position);
		return hex ? hex.gameObject : null;
	}
	// ---------------------------------------------------------------------------
	// The point where the ray through the screen position meets the ground plane y=0.
	public static Vector3 GetWorldPosition(Camera camera, Vector3 screenPosition) {
		Ray ray = camera.ScreenPointToRay(screenPosition);
		return ray.GetPoint(-ray.origin.y / ray.direction.y);
	}
	// ---------------------------------------------------------------------------
	// Every hex within distance steps, the centre included; stops when func returns true.
	public void ForHexesAround<T>(T center, int distance, Func<T, bool> func) where T : HexagonController {
		for(int y=center.GetY()-distance; y<=center.GetY()+distance; y++) {
			for(int x=center.GetX()-distance; x<=center.GetX()+distance; x++) {
				T hex = GetHex(x, y) as T;
				if(hex != null && FlyDistance(center, hex) <= distance && func(hex)) {
					return;
				}
			}
		}
	}
	// ---------------------------------------------------------------------------
	public static int3 OffsetToCube(int x, int y) {
		int q = x - (y - (y & 1)) / 2;
		return new int3(q, -q - y, y);
	}
	// ---------------------------------------------------------------------------
	public static int2 CubeToOffset(int3 cube) {
		return new int2(cube.x + (cube.z - (cube.z & 1)) / 2, cube.z);
	}
	// ---------------------------------------------------------------------------
	// Clockwise seen from above, as a positive rotation about y, in steps of 60 degrees.
	public static int3 RotateCubeRight(int3 cube, int degrees) {
		for(int i=0; i<(degrees + 30) / 60 % 6; i++) {
			cube = new int3(-cube.y, -cube.z, -cube.x);
		}
		return cube;
	}
	// ---------------------------------------------------------------------------
	// Number of steps between the hexes.
	public static float FlyDistance(HexagonController a, HexagonController b) {
		int3 p = OffsetToCube(a.GetX(), a.GetY());
		int3 q = OffsetToCube(b.GetX(), b.GetY());
		return (Mathf.Abs(p.x - q.x) + Mathf.Abs(p.y - q.y) + Mathf.Abs(p.z - q.z)) / 2;
	}
	// ---------------------------------------------------------------------------
	// MOVE and MEELE: the cheapest way over hexes the unit can pass, paying the move cost of each
	// hex left; the target hex itself may be occupied. RANGED: the straight line of hexes.
	public Path FindPath(MovingUnitController unit, GameObject target, Path.PathType type, bool allowCombat = false) {
		return FindPath(unit.Hex, Ability.GetHex(target), type, hex => hex.CanPassThrough(unit, allowCombat));
	}
	// ---------------------------------------------------------------------------
	public Path FindPath(HexagonController from, HexagonController to, Path.PathType type) {
		MovingUnitController unit = from.OccupiedBy as MovingUnitController;
		return FindPath(from, to, type, hex => hex.CanPassThrough(unit));
	}
	// ---------------------------------------------------------------------------
	// Roads go over land that is not blocked.
	public Path FindRoad(HexagonController from, HexagonController to) {
		return FindPath(from, to, Path.PathType.NONE, hex => !hex.IsWater() && !hex.IsBlocked());
	}
	// ---------------------------------------------------------------------------
	protected Path FindPath(HexagonController from, HexagonController to, Path.PathType type, Func<HexagonController, bool> canPass) {
		List<GameObject> path = new List<GameObject>();
		if(type == Path.PathType.RANGED) {
			// Points along the line between the centres, nudged off the hex borders.
			Vector3 nudge = new Vector3(0.0001f, 0, 0.0002f);
			int steps = (int)FlyDistance(from, to);
			for(int i=0; i<=steps; i++) {
				path.Add(GetHexagonObject(Vector3.Lerp(from.transform.position, to.transform.position, steps > 0 ? (float)i / steps : 0) + nudge));
			}
			return new Path(type, path);
		}
		var previous = new Dictionary<HexagonController, HexagonController> { { from, null } };
		var costs = new Dictionary<HexagonController, int> { { from, 0 } };
		var queue = new PriorityQueue<HexagonController, int>();
		queue.Enqueue(from, 0);
		while(queue.TryDequeue(out HexagonController hex, out int cost)) {
			if(hex == to) {
				for(; hex != null; hex = previous[hex]) {
					path.Insert(0, hex.gameObject);
				}
				return new Path(type, path);
			}
			if(cost > costs[hex]) {
				continue;
			}
			cost += hex.MoveCost(null);
			for(int i=0; i<NumNeighbours; i++) {
				HexagonController next = hex.FindNeighbour(i, false);
				if(next != null && (next == to || canPass(next)) && (!costs.ContainsKey(next) || cost < costs[next])) {
					costs[next] = cost;
					previous[next] = hex;
					queue.Enqueue(next, cost);
				}
			}
		}
		return null;
	}
	// ---------------------------------------------------------------------------
	// Highlights the hexes a unit can reach: radius counts the centre as one (null = none).
	public void HighlightHexes(HexagonController center, int radius) {
		foreach(HexagonController hex in _highlighted) {
			hex.ResetHighlight();
		}
		_highlighted.Clear();
		if(center) {
			ForHexesAround(center, radius - 1, hex => {
				hex.Highlight((int)FlyDistance(center, hex));
				_highlighted.Add(hex);
				return false;
			});
		}
	}
	// ---------------------------------------------------------------------------
	// Outlines the hexes within range of the centre (null = none).
	public void HighlightRange(HexagonController center, int range) {
		if(!_range) {
			_range = UnityHelper.CreateObject<MeshFilter>(transform, "range");
			_range.gameObject.AddComponent<MeshRenderer>();
		}
		_range.mesh = center ? MeshFactory.CreateHexRing(this, center.GetX(), center.GetY(), range) : null;
	}
	// ---------------------------------------------------------------------------
	// 
	//							 -= Serialization =- 
	// ---------------------------------------------------------------------------
	public void Serialize(XmlWriter writer) {
		writer.WriteStartElement("map");
		writer.WriteAttributeString("width", _width.ToString());
		writer.WriteAttributeString("height", _height.ToString());
		SerializeMap(writer);
		writer.WriteEndElement();
	}
	// ---------------------------------------------------------------------------
	// Each hex writes its own element.
	protected virtual void SerializeMap(XmlWriter writer) {
		writer.WriteStartElement("grid");
		foreach(HexagonController hex in _grid) {
			hex.Serialize(writer);
		}
		writer.WriteEndElement();
	}
	// ---------------------------------------------------------------------------
	public void Deserialize(XmlNode node) {
		Clear();
		Generate(XmlHelper.GetAttrInt(node, "width"), XmlHelper.GetAttrInt(node, "height"));
		DeserializeMap(node);
	}
	// ---------------------------------------------------------------------------
	// Takes the <map> node or, as WorldMapController passes it, its <grid>.
	protected virtual void DeserializeMap(XmlNode node) {
		foreach(XmlNode child in (node.SelectSingleNode("grid") ?? node).ChildNodes) {
			GetHex(XmlHelper.GetCoordinates(child)).Deserialize(child);
		}
	}
}

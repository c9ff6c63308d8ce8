/*
 * 
	WorldMap controller is a reference to the shores, the grass terrain and 
	the neighbours contrals all the other dependencies.

	Notice also that the terrain morphology is defined in file WorldHexagonController.cs

	
	///////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////
	
		
			0	1	2	3	4	 5	-> neighbour direction


			0____1
			/      \
		5	|      | 2
			\_   __/
			 4   3
	

 */

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// Keeps the world map's hex grid, three child containers (paths, resources, places) and a table of
/// terrain materials keyed by name. Awake fills the containers and the table, so painting, clearing
/// and serialization need Awake to have run first. Loading rebuilds the containers from XML and
/// then refreshes geometry, which also sets the static map range that the water texture and the
/// frame read.
/// </summary>
public class WorldMapController : MapController {
	// ---------------------------------------------------------------------------
	// attributes
	// ---------------------------------------------------------------------------
	private static Vector2 _range;
	public GameObject _worldMapHexagon;
	public List<Mesh> _shores;      // Shores are the immersion part of the static terrain like waterfalls etc
	public List<Mesh> _domains;     // domains are the areas around villages owned by the player that belongs to her, they indicate the village geography 
	public Mesh _grassShore;        // the shore around grass is the interaction between the grass area and the water, usually boulders
	private Transform _paths;       // paths connecting villages, ruins, places in general (vertex defined)
	private Transform _resources;   // Resources are the bonus points, or any entity located in the world map: caravans, tresures, dragons
	private Transform _places;      // places are villages, harbors, sanctuaries and ruins in general
	protected String _name;
	/// <summary>
	/// GetTerrainMaterial looks keys up as the lowercased terrain type, either alone or followed by
	/// an underscore and a style.
	/// </summary>
	private Dictionary<String, Material> _terrainMaterials = new Dictionary<String, Material>();
	[SerializeField]
	private WorldFrame _frame;       // frame is the overlying barrier of the world, to show the borders of the world
	// ---------------------------------------------------------------------------
	private static void SetRange(Vector2 range) {
		_range = range;
	}
	// ---------------------------------------------------------------------------
	public static Vector2 GetMapRange() {
		return _range;
	}
	// ---------------------------------------------------------------------------
	public Transform GetResources() {
		return _resources;
	}
	// ---------------------------------------------------------------------------
	public override void Awake() {
		_name = string.Empty;
		base.Awake();
		// These look up children by exact name, so the object must have children called paths,
		// resources and places.
		_paths = transform.Find("paths");
		_resources = transform.Find("resources");
		_places = transform.Find("places");
		// ---------------------------------------------------
		// load terrain from "Resources/worldMap/terrains"
		// ---------------------------------------------------
		var terrainMaterials = Resources.LoadAll("worldMap/terrains", typeof(Material)).Cast<Material>().ToList();
		// A later material with the same asset name replaces an earlier one, so each key maps to
		// exactly one material.
		foreach(var mat in terrainMaterials) {
			_terrainMaterials[mat.name] = mat;
		}
	}
	// ---------------------------------------------------------------------------
	public override void Generate(int width, int height) {
		// Every new hex is linked back to this map and starts as water, so a freshly generated map
		// is all water until it is painted.
		Action<WorldHexagonController> initFunc = (WorldHexagonController worldHex) => {
			worldHex.SetWorldMap(this);
			worldHex.SetType(TerrainType.WATER);
		};
		GenerateHexagonGrid(_worldMapHexagon, width, height, 0.5f, initFunc);
	}
	// ---------------------------------------------------------------------------
	public override void Clear() {
		// Only the children of the three containers are destroyed; the containers stay so the next
		// load can reuse them.
		UnityHelper.DestroyChildren(_paths);
		UnityHelper.DestroyChildren(_resources);
		UnityHelper.DestroyChildren(_places);
		base.Clear();
	}
	// ---------------------------------------------------------------------------
	public int GetNeighbours(WorldHexagonController wHC, Func<WorldHexagonController, WorldHexagonController, bool> func) {
		// Builds a bit mask in which bit n is set when neighbour n exists and func(hex, neighbour)
		// is true. For example, if only neighbours 0 and 2 pass, the result is 1 + 4 = 5.
		// Direction numbers follow the diagram at the top of the file.
		int byteVal = 0;
		for(int neib=0; neib<NumNeighbours; neib++) {
			WorldHexagonController neibController = wHC.FindNeighbour(neib, true) as WorldHexagonController;
			// A null neighbour leaves its bit clear, and func is not called for it.
			if(!neibController) {
				continue;       // the piece is meaningful, to check if it is assigned (empty not assigned)
			}
			// here I can do my comparison
			if(func(wHC, neibController)) {
				// Mathf.Pow returns a float that is cast to Byte; for neib 3 this gives 2^3 = 8.
				UnityHelper.SetFlag(ref byteVal, (Byte)Mathf.Pow(2, neib));
			}
		}
		return byteVal;
	}
	// ---------------------------------------------------------------------------
	public virtual void PaintTerrain(TerrainType type, int brushSize, Vector3 worldPosition) {
		// When no hex object is found at the position, nothing is painted and no geometry changes.
		GameObject hexObj = GetHexagonObject(worldPosition);
		if(!hexObj) {
			return;
		}
		var renderer = hexObj.GetComponent<WorldHexagonController>();
		// The callback returns false for each hex, which ForHexesAround reads as "keep going", so
		// the whole brush area is painted; then the shores of the area and the ring around it are
		// rebuilt from the final types.
		ForHexesAround(renderer, brushSize, (hex) => {
			hex.SetType(type);
			return false;
		});
		ForHexesAround(renderer, brushSize + 1, (hex) => {
			hex.UpdateGeometry();
			return false;
		});
	}
	// ---------------------------------------------------------------------------
	public void AddResource(GameObjectController resource) {
		resource.transform.SetParent(_resources);
	}
	// ---------------------------------------------------------------------------
	public void AddPlace(PlaceController place) {
		place.transform.SetParent(_places);
	}
	// ---------------------------------------------------------------------------
	public void NewRound() {
		// Only children that carry a ShipController are refreshed; other resources are untouched
		// each round.
		foreach(Transform resource in _resources) {
			var shipController = resource.GetComponent<ShipController>();
			if(shipController) {
				shipController.Refresh();
			}
		}
		// Only places with a VisitablePlaceController get the round update; other places are
		// skipped.
		foreach(Transform place in _places) {
			var visPlace = place.GetComponent<VisitablePlaceController>();
			if(visPlace) {
				visPlace.NewRound();
			}
		}
	}
	// ---------------------------------------------------------------------------
	public virtual void SetVisibility(PlayerController player, HexagonController hexagon, int distance, bool doUpdate=false) {
		// This only ever switches visibility on for hexes within the distance; HideVisibility is
		// what switches it off.
		ForHexesAround(hexagon, distance, (hex) => {
			var worldHex = hex.GetComponent<WorldHexagonController>();
			worldHex.SetVisibility(player, true, doUpdate, true);
			return false;
		});
	}
	// ---------------------------------------------------------------------------
	public void UpdateVisibility(PlayerController player) {
		// Walks every cell of the width-by-height grid, indexed [x,y].
		for(int x=0; x<_width; x++) {
			for(int y=0; y<_height; y++) {
				WorldHexagonController wHC = _grid[x,y].GetComponent<WorldHexagonController>();
				wHC.UpdateVisibility(player);
			}
		}
	}
	// ---------------------------------------------------------------------------
	public void HideVisibility() {
		// In debug mode this returns before any hex is hidden, so the whole map stays visible.
		if(GameController.GetInstance()._debugMode) {
			return;
		}
		// -------------------------------------------------
		for(int x=0; x<_width; x++) {
			for(int y=0; y<_height; y++) {
				WorldHexagonController wHC = _grid[x,y].GetComponent<WorldHexagonController>();
				wHC.SetVisible(false);
			}
		}
	}
	// ---------------------------------------------------------------------------
	public void SetDomain(PlayerController player, WorldHexagonController hexagon, int distance) {
		// A negative distance exits early and assigns no domain at all.
		if(distance < 0) {
			return;
		}
		ForHexesAround(hexagon, distance, (hex) => {
			hex.SetDomain(player);
			return false;
		});
	}
	// ---------------------------------------------------------------------------
	public Material GetTerrainMaterial(TerrainType type, String style) {
		// Example: WATER with an empty style gives the key "water". WATER with style "dark" tries
		// "water_dark" first and falls back to "water" when that key is absent. If the plain key
		// is also missing, the final indexer throws KeyNotFoundException.
		var typeString = type.ToString().ToLower();
        string terrainName = style != string.Empty ? typeString + "_" + style : typeString ;
        if(_terrainMaterials.ContainsKey(terrainName)) {
			return _terrainMaterials[terrainName];
		}
		return _terrainMaterials[typeString];
	}
	//----------------------------------------------------------------------------
	public void UpdateGeometry() {
		for(int x=0; x<_width; x++) {
			for(int y=0; y<_height; y++) {
				_grid[x,y].GetComponent<WorldHexagonController>().UpdateGeometry();
			}
		}
		// The range is ((width-1)*0.866, (height-1)*0.75); a 10x8 grid gives (7.794, 5.25).
		// UpdateWaterTexture and UpdateWorldFrame read this value, so geometry must be updated
		// before either of them runs.
		SetRange(new Vector2((_width * 0.866f) - 0.866f, (_height * 0.75f) - 0.75f));
	}
	//----------------------------------------------------------------------------
	public void UpdateWaterTexture() {

		// Uses one pixel per hex. Bilinear filtering blends neighbouring hex pixels, and Clamp
		// stops the edges from wrapping around.
		Texture2D tex = new Texture2D(_width, _height, TextureFormat.RGBA32, false);
		tex.filterMode = FilterMode.Bilinear;
		tex.wrapMode = TextureWrapMode.Clamp;

		for(int i=0; i<tex.width; i++ ) {
			for (int j = 0; j < tex.height; j++) {
				bool found = false;
				// found ends true if the hex itself is not water, or if any existing neighbour is
				// not water. A missing neighbour counts as water, so only water surrounded by
				// water is painted red.
				for(int n=0; n<6; n++) {
					// I know this is not the best way to do it, since we are iterating through theall terrain.
					WorldHexagonController wHC = _grid[i,j].GetComponent<WorldHexagonController>();
					WorldHexagonController nWHC = _grid[i,j].FindNeighbour(n, true) as WorldHexagonController;
					if(!wHC.IsWater()) {
						found = true;
					} else if(nWHC && !nWHC.IsWater()) {
						found = true;
						break;
					}
				}
				tex.SetPixel(i, j, found ? Color.black : Color.red);
			}
		}

		// Apply uploads the SetPixel changes to the GPU; without it the material would show an
		// unchanged texture.
		tex.Apply();
		// The indexer throws if no material named "water" was loaded in Awake.
		var waterMat = _terrainMaterials[TerrainType.WATER.ToString().ToLower()];
		waterMat.mainTexture = tex;
		// The texture scale equals the map range, so the tiling follows the size of the map.
		waterMat.SetTextureScale("_MainTex", GetMapRange());
	}
	// ---------------------------------------------------------------------------
	public void UpdateWorldFrame() {
		_frame.Adapt(GetMapRange());
	}
	// ---------------------------------------------------------------------------
	// protected to avoid another race of polymorphic calls
	protected virtual GameObject GetTerrainPathPointPrefab() {
		// The base version returns null, so DeserializePaths passes a null prefab unless a
		// subclass overrides this.
		return null;
	}
	// ---------------------------------------------------------------------------
	public TreasureController CreateTreasure(HexagonController hex) {
		if(hex == null) {
			return null;
		}
		// The prefab path and the new object's name both use this string.
		String name = "treasurePrefab";
		GameObject treasureObj = UnityHelper.CreatePrefab("worldMap/resources/" + name, _resources, name);
		TreasureController treasureControl = treasureObj.GetComponent<TreasureController>();
		treasureControl.SetField(hex.gameObject, false);
		AddResource(treasureControl);

		return treasureControl;
	}
	// ---------------------------------------------------------------------------
	// 
	//							 -= Serialization =- 
	// ---------------------------------------------------------------------------
	protected override void SerializeMap(XmlWriter writer) {
		// Writes the name attribute, then places, resources and paths, then the base content.
		// DeserializeMap finds each section by element name, so it reads them in a different order
		// without trouble.
		writer.WriteAttributeString("name", _name);
		SerializePlaces(writer);
		SerializeResources(writer);
		SerializePaths(writer);
		base.SerializeMap(writer);
	}
	// ---------------------------------------------------------------------------
	private void SerializePlaces(XmlWriter writer) {
		writer.WriteStartElement("places");
		// Every child of places must carry a GameObjectController, since its Serialize is called
		// without a null check.
		foreach(Transform child in _places) {
			var gameObjectComponent = child.GetComponent<GameObjectController>();
			gameObjectComponent.Serialize(writer);
		}
		writer.WriteEndElement();
	}
	// ---------------------------------------------------------------------------
	private void SerializeResources(XmlWriter writer) {
		writer.WriteStartElement("resources");
		foreach(Transform child in _resources) {
			var gameObjectComponent = child.GetComponent<GameObjectController>();
			gameObjectComponent.Serialize(writer);
		}
		writer.WriteEndElement();
	}
	// ---------------------------------------------------------------------------
	private void SerializePaths(XmlWriter writer) {
		writer.WriteStartElement("paths");
		foreach(Transform child in _paths) {
			// Each child of paths must have a TerrainPath component for this call.
			var terrainPath = child.GetComponent<TerrainPath>();
			terrainPath.Serialize(writer);
		}
		writer.WriteEndElement();
	}
	// ---------------------------------------------------------------------------
	protected override void DeserializeMap(XmlNode node) {
		_name = XmlHelper.GetAttr(node, "name", null);
		// The grid is loaded first because triggers look up hexes by coordinates, which needs the
		// grid in place.
		base.DeserializeMap(node.SelectSingleNode("grid"));
		DeserializePaths(node.SelectSingleNode("paths"));
		DeserializePlaces(node.SelectSingleNode("places"));
		DeserializeResources(node.SelectSingleNode("resources"));
		DeserializeTriggers(node.SelectSingleNode("triggers"));
		//
		UpdateGeometry();
		UpdateWaterTexture();
		UpdateWorldFrame();
	}
	// ---------------------------------------------------------------------------
	private void DeserializePaths(XmlNode node) {
		if(node == null) {
			return;
		}
		foreach(XmlNode child in node.ChildNodes) {
			GameObject pathObj = UnityHelper.CreateObject(_paths, "path");
			var terrainPath = pathObj.AddComponent<TerrainPath>();
			GameObject prefab = GetTerrainPathPointPrefab();
			terrainPath.Deserialize(child, this, prefab);
			// Loaded paths start inactive.
			terrainPath.gameObject.SetActive(false);
		}
	}
	// ---------------------------------------------------------------------------
	private void DeserializePlaces(XmlNode node) {
		if(node == null) {
			return;
		}
		foreach(XmlNode child in node.ChildNodes) {
			// The child's name attribute picks the prefab under worldMap/places/ and also names
			// the new object.
			String placeStr = XmlHelper.GetAttr(child, "name", null);
			GameObject placeObj = UnityHelper.CreatePrefab("worldMap/places/" + placeStr, _places, placeStr);
			PlaceController place = placeObj.GetComponent<PlaceController>();
			place.Deserialize(child, this);
			AddPlace(place);
		}
	}
	// ---------------------------------------------------------------------------
	private void DeserializeResources(XmlNode node) {
		if(node == null) {
			return;
		}
		foreach(XmlNode child in node.ChildNodes) {
			// As with places, the name attribute picks the prefab under worldMap/resources/.
			String resourceStr = XmlHelper.GetAttr(child, "name", null);
			GameObject resObj = UnityHelper.CreatePrefab("worldMap/resources/" + resourceStr, _resources, resourceStr);
			GameObjectController resource = resObj.GetComponent<GameObjectController>();
			resource.Deserialize(child, this);
			AddResource(resource);
		}
	}
	// ---------------------------------------------------------------------------
	private void DeserializeTriggers(XmlNode node) {
		if(node == null) {
			return;
		}
		foreach(XmlNode child in node.ChildNodes) {
			int2 coords = XmlHelper.GetCoordinates(child);
			// The cast uses as, so a hex that is not a WorldHexagonController comes back as null.
			var wHC = GetHex(coords) as WorldHexagonController;
			wHC.AddTrigger(child);
		}
	}
}

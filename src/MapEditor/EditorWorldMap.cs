/*
 * Editor-side world map built on WorldMapController. It ignores visibility updates, overlays
 * obstacle markers on based hexes, randomizes hex styles and tree sizes, and paints trees with a
 * brush. It also bakes a water direction texture and moves environment objects to the hex they
 * actually stand on. Each pass walks _grid[col, row] over _width by _height.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using System.IO;

namespace MapEditor
{
    /// <summary>
    /// Contains the description of the playable map
    /// The actual of objects associated to the player - armies, places etc are kept
    /// in PlayerController
    /// </summary>
    public class EditorWorldMap : WorldMapController
    {
        /// <summary>
        /// Found in Awake under the child named obstacles; ShowObstacles creates markers inside it
        /// and empties it.
        /// </summary>
        private Transform _obstacles;
        public GameObject _obstaclePrefab;
        public GameObject _terrainPathPointPrefab;
        public float _scaleRatio = 0.1f;

        public override void Awake()
        {
            base.Awake();

            _obstacles = transform.Find("obstacles");
        }
        public void SetName(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Left empty, so any visibility update sent to the editor map changes nothing.
        /// </summary>
        public override void SetVisibility(PlayerController player, HexagonController hexagon, int distance, bool doUpdate = false)
        {
        }

        /// <summary>
        /// Showing puts one marker on each hex that has something BasedBy on it, and hiding
        /// destroys every marker; showing twice without hiding adds a second marker per hex.
        /// </summary>
        public void ShowObstacles(bool visible)
        {
            if (visible)
            {
                for (int col = 0; col < _width; col++)
                {
                    for (int row = 0; row < _height; row++)
                    {
                        WorldHexagonController worldHex = _grid[col, row].GetComponent<WorldHexagonController>();
                        if (worldHex.BasedBy != null)
                        {
                            GameObject obstacle = UnityHelper.CreatePrefab(_obstaclePrefab, _obstacles, _obstaclePrefab.name);
                            obstacle.transform.position = worldHex.transform.position;
                            obstacle.transform.rotation = Quaternion.identity;
                        }
                    }
                }
            }
            else
            {
                foreach (Transform child in _obstacles)
                    Destroy(child.gameObject);
            }
        }

        protected override GameObject GetTerrainPathPointPrefab()
        {
            return _terrainPathPointPrefab;
        }

        /// <summary>
        /// Hexes based by a mine, an owned place or a place get spatter, and hexes based by
        /// anything else keep their style. Empty hexes roll the int Random.Range(0, 9), which
        /// yields 0 to 8, so one in nine gets pebbles and the rest get the empty style.
        /// </summary>
        public void RandomizeTerrainStyles()
        {
            for (int col = 0; col < _width; col++)
            {
                for (int row = 0; row < _height; row++)
                {
                    WorldHexagonController hexagon = _grid[col, row].GetComponent<WorldHexagonController>();

                    if (hexagon.BasedBy)
                    {
                        MineController mc = hexagon.BasedBy.GetComponent<MineController>();
                        OwnedPlaceController opc = hexagon.BasedBy.GetComponent<OwnedPlaceController>();
                        PlaceController pc = hexagon.BasedBy.GetComponent<PlaceController>();
                        if (mc || opc || pc)
                        {
                            hexagon.SetStyle("spatter");
                        }
                    }
                    else
                    {
                        int pebbles = Random.Range(0, 9);
                        if (pebbles == 0)
                        {
                            hexagon.SetStyle("pebbles");
                        }
                        else
                        {
                            hexagon.SetStyle("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each tree in a hex's environment is randomized with a factor from 0.9 to 1.1; other
        /// environment objects are skipped.
        /// </summary>
        public void RandomizeTrees()
        {
            for (int col = 0; col < _width; col++)
            {
                for (int row = 0; row < _height; row++)
                {
                    WorldHexagonController hexagon = _grid[col, row].GetComponent<WorldHexagonController>();
                    Transform environment = hexagon.GetEnvironment();
                    foreach (Transform obj in environment)
                    {
                        TreeController tc = obj.GetComponent<TreeController>();
                        if (tc == null)
                            continue;
                        float randomSize = Random.Range(0.9f, 1.1f);
                        tc.Randomize(randomSize);
                    }
                }
            }
        }

        /// <summary>
        /// Maps terrain to the tree family used in prefab names: MARSCH gives marsch, SAND gives
        /// palm and everything else pine, so a sand hex loads worldMap/environment/palmTree1Prefab.
        /// </summary>
        private string GetTreeFamilyName(WorldHexagonController hex)
        {
            TerrainType type = hex.GetTerrainType();

            if (type == TerrainType.MARSCH)
            {
                return "marsch";
            }

            else if (type == TerrainType.SAND)
            {
                return "palm";
            }

            return "pine";
        }

        /// <summary>
        /// Plants only on a free land hex: nothing happens on null, occupied, based or water hexes,
        /// or on hexes with any path child. Existing trees are counted and the loop fills up to
        /// one, so a hex that already has a tree is left alone.
        /// </summary>
        public void PaintTreeHex(WorldHexagonController hexagon)
        {
            if (hexagon == null)
                return;

            if (hexagon.OccupiedBy != null || hexagon.BasedBy != null)
                return;
            if (hexagon.IsWater())
                return;
            if (hexagon._paths.childCount > 0)
                return;

            int treeCount = 0;
            foreach (Transform child in hexagon.GetEnvironment())
            {
                TreeController tc = child.GetComponent<TreeController>();
                if (tc == null)
                    continue;
                ++treeCount;
            }
            string name = GetTreeFamilyName(hexagon) + "Tree1Prefab";
            for (; treeCount < 1; treeCount++)
            {
                // The tree lands up to 0.35 units off the hex position in x and z, with a uniform
                // scale from 0.9 to 1.1 and a whole-degree yaw from 0 to 359.
                Vector3 pos = hexagon.GetPosition() + new Vector3(Random.Range(0.0f, 0.35f), 0, Random.Range(0.0f, 0.35f));
                GameObject go = UnityHelper.CreatePrefab("worldMap/environment/" + name, null, pos);
                float randomSize = Random.Range(0.9f, 1.1f);
                go.transform.localScale = new Vector3(randomSize, randomSize, randomSize);
                go.transform.Rotate(0, Random.Range(0, 360), 0, Space.World);

                hexagon.AddEnvironment(go, true);
            }
        }

        /// <summary>
        /// The centre hex is painted first, then each hex ForHexesAround visits within brushSize;
        /// because PaintTreeHex stops at one tree, visiting a hex twice adds nothing.
        /// </summary>
        public void PaintTrees(int brushSize, Vector3 worldPosition)
        {
            GameObject hexagon = GetHexagonObject(worldPosition);
            if (!hexagon)
                return;
            WorldHexagonController centerHexagon = hexagon.GetComponent<WorldHexagonController>();

            PaintTreeHex(centerHexagon);
            ForHexesAround<WorldHexagonController>(centerHexagon, brushSize, delegate (WorldHexagonController hex)
                {
                    PaintTreeHex(hex);
                    return false;
                });
        }

        public override void PaintTerrain(TerrainType type, int brushSize, Vector3 worldPosition) {
            base.PaintTerrain(type, brushSize, worldPosition);
        }

        /// <summary>
        /// Bakes one pixel per hex, coloured by the direction from a water hex toward land within 8
        /// hexes; each land hex found overwrites direction, so the last one visited wins. The
        /// vector is flattened, normalized and mapped from -1..1 to 0..1, so land due +x gives (1,
        /// 0.5, 0.5). Land hexes, and water with no land in range, get (0.5, 0.5, 0.5).
        /// </summary>
        void SaveWaterMap()
        {
            Texture2D water = new Texture2D(_width, _height, TextureFormat.ARGB32, false);

            water.filterMode = FilterMode.Bilinear;
            water.wrapMode = TextureWrapMode.Clamp;

            // Here y walks the columns and x the rows, matching _grid[col, row], and SetPixel
            // takes the column as pixel x.
            for (int y = 0; y < water.width; y++)
            {
                for (int x = 0; x < water.height; x++)
                {
                    Vector3 direction = Vector3.zero;

                    HexagonController hexagon = _grid[y, x];
                    if (hexagon.IsWater())
                    {
                        ForHexesAround<HexagonController>(
                            hexagon,
                            8,
                            delegate (HexagonController hex)
                            {
                                if (!hex.IsWater()) {
                                    direction = hex.GetPosition() - hexagon.GetPosition();
                                }

                                return false;
                            });
                    }
                    direction = new Vector3(direction.x, 0, direction.z).normalized * 0.5f + new Vector3(0.5f, 0.5f, 0.5f);
                    water.SetPixel(y, x, new Color(direction.x, direction.y, direction.z));
                }
            }
            water.Apply();

            System.IO.File.WriteAllBytes(Application.dataPath + "/Resources/water.png", water.EncodeToPNG());
        }

        public void SaveTerrainTexture()
        {
        }

        /// <summary>
        /// Re-homes environment objects whose world position lies over a different hex than the one
        /// they are recorded on, by adding each such object to the hex under it.
        /// </summary>
        public void FixEnvironment()
        {
            for (int col = 0; col < _width; col++)
            {
                for (int row = 0; row < _height; row++)
                {
                    Transform env = _grid[col, row].GetEnvironment();
                    // Backwards, because moving a child to another hex shifts the later indices.
                    for (int i = env.childCount - 1; i >= 0; i--)
                    {
                        Transform obj = env.GetChild(i);
                        EnvironmentController ec = obj.GetComponent<EnvironmentController>();
                        // Each environment child must carry an EnvironmentController and sit over
                        // some hex, because both results are dereferenced.
                        Vector3 worldPos = ec.transform.position;
                        GameObject hexOnPos = GetHexagonObject(worldPos);
                        GameObject hexOnEnv = ec.GetField();
                        if (hexOnPos != hexOnEnv)
                        {
                            HexagonController hex = hexOnPos.GetComponent<HexagonController>();
                            hex.AddEnvironment(ec.gameObject, true);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Road editing on the world map, built by filling in PathEditor's hooks. New paths become
 * TerrainPath components on objects under _pathFolder, and water hexagons cannot take a point.
 * Control points use the world map's prefab. Clicking a hexagon that already holds a path element
 * selects the point there if that path is the current one, and otherwise switches to that path.
 */
using UnityEngine;

namespace MapEditor
{
    public class TerrainPathEditor : PathEditor
    {
        /**************
         * Variables:
         *************/
        public Transform _pathFolder;

        protected override MapPath CreatePath()
        {
            var o = UnityHelper.CreateObject(_pathFolder, "path");
            var path = o.AddComponent<TerrainPath>();
            return path;
        }

        protected override bool IsHexagonValid(HexagonController hexagon)
        {
            var world_hexagon = hexagon.GetComponent<WorldHexagonController>();
            if (world_hexagon.IsWater())
                return false;
            return true;
        }

        protected override GameObject GetControlPointPrefab()
        {
            var map = _editor.GetWorldMap();
            return map._terrainPathPointPrefab;
        }

        protected override bool SelectPath(HexagonController hexagon)
        {
            var world_hexagon = hexagon.GetComponent<WorldHexagonController>();
            if (world_hexagon && world_hexagon._paths.transform.childCount > 0)
            {
                // When several path elements share a hexagon, only the first child is considered.
                var path_controller = world_hexagon._paths.GetChild(0);
                var path_element = path_controller.GetComponent<TerrainPathElement>();
                if (path_element._path == _currentPath)
                    SetCurrentPoint(_currentPath.Find(hexagon));
                else
                    SetCurrentPath(path_element._path);
                return true;
            }
            return false;
        }
    }
}

/*
 * Draws a strip along a route of world-map hexes. Control points are joined into a hex list
 * through the map's road search. Each hex then gets its own child object under its _paths
 * transform, carrying a mesh that runs from the edge shared with the previous hex, through the
 * center, to the edge shared with the next, textured by that hex's terrain. UpdateGeometry
 * destroys the previous elements before rebuilding, and each element holds a TerrainPathElement
 * pointing back here.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainPath : MapPath
{
    List<TerrainPathElement> _elements;
    public float _width;

    /// <summary>
    /// A static cache shared by all paths, filled on the first Awake of any path with grass and
    /// marsh only. GetPathMaterial sends every other terrain to grass.
    /// </summary>
    static Dictionary<TerrainType, Material> _pathMaterials;

    protected override void Awake() {
        base.Awake();
        _elements = new List<TerrainPathElement>();
        _width = 0.25f;

        if (_pathMaterials == null) {
            _pathMaterials = new Dictionary<TerrainType, Material>();
            _pathMaterials[TerrainType.GRASS] = new Material(Resources.Load("worldMap/terrainPaths/grassPathMaterial") as Material);
            _pathMaterials[TerrainType.MARSCH] = new Material(Resources.Load("worldMap/terrainPaths/marschPathMaterial") as Material);
        }
    }

    /// <summary>
    /// Starts at the first point's hex and asks the map for a road from the current hex to each
    /// later point. When no road is found, that point is skipped and the next one is tried from the
    /// same hex; for example, points A, B, C with no road from A to B give the route A to C. The
    /// map is taken from the grandparent transform.
    /// </summary>
    protected List<HexagonController> FindPath() {
        List<HexagonController> path = new List<HexagonController>();

        MapController map = transform.parent.parent.GetComponent<MapController>();
        PathControlPoint current = _points[0];
        path.Add(current._hexagon);

        for (int i = 1; i < _points.Count; i++) {
            PathControlPoint startPoint = _points[i];
            Path neighborhood = map.FindRoad(current._hexagon, startPoint._hexagon);
            if (neighborhood == null) continue;

            current = startPoint;
            // Index 0 of each road is the current hex, already in the list, so starting at 1
            // avoids a duplicate.
            for (int p = 1; p < neighborhood._path.Count; p++) {
                HexagonController hex = neighborhood._path[p].GetComponent<HexagonController>();
                if (hex) {
                    path.Add(hex);
                }
            }
        }
        return path;
    }

    /// <summary>
    /// Linear interpolation; for example, 2 to 6 at ratio 0.25 gives 3.
    /// </summary>
    float GetPoint(float n1, float n2, float ratio) {
        float distance = n2 - n1;
        return n1 + distance * ratio;
    }

    Mesh CreateMesh(List<HexagonController> path, int index) {

        HexagonController hexagon = path[index];
        Vector3 previousDirection = Vector3.zero, nextDirection = Vector3.zero;
        HexagonController previous = null, next = null;
        if (index > 0) {
            previous = path[index - 1];
            previousDirection = hexagon.transform.position - previous.transform.position;
        }
        if (index < (path.Count - 1)) {
            next = path[index + 1];
            nextDirection = next.transform.position - hexagon.transform.position;
        }
        Vector3 previousDirectionNormalized = previousDirection.normalized;
        Vector3 nextDirectionNormalized = nextDirection.normalized;
        var vertices = new List<Vector3>();
        var uvs = new List<Vector2>();

        // Calculate the averaged normalized direction of the path through the hexagon.
        Vector3 crossDirectionNormalized;
        // An end hex uses its single direction. When the path doubles back, the two directions
        // cancel to zero, so the previous direction is used instead of normalizing a zero vector.
        if (previousDirection.magnitude == 0f) {
            crossDirectionNormalized = nextDirectionNormalized;
        }
        else if (nextDirection.magnitude == 0f) {
            crossDirectionNormalized = previousDirectionNormalized;
        }
        else {
            crossDirectionNormalized = (nextDirectionNormalized + previousDirectionNormalized); 
            if (crossDirectionNormalized.magnitude == 0f) {
                crossDirectionNormalized = previousDirectionNormalized;
            }
            crossDirectionNormalized.Normalize();
        }

        // Points halfway to the neighbors lie on the shared edges, so the meshes of adjacent hexes
        // meet there.
        Vector3 previousPoint = hexagon.transform.position - previousDirection * 0.5f;
        Vector3 hexPoint = hexagon.transform.position;
        Vector3 nextPoint = hexagon.transform.position + nextDirection * 0.5f;

        // Create a quad for the part of a path between two points midway a hexagon.
        if (previousDirection.magnitude > 0f) { // previous-to-current quad
            // (-z, x) and (z, -x) are the horizontal perpendiculars of the direction, so the pair
            // sits _width to each side, 0.5 across at the default 0.25, lifted 0.01 above the
            // ground.
            vertices.Add(previousPoint + new Vector3(-previousDirectionNormalized.z, 0.01f, previousDirectionNormalized.x) * _width);
            vertices.Add(previousPoint + new Vector3(previousDirectionNormalized.z, 0.01f, -previousDirectionNormalized.x) * _width);
            uvs.Add(new Vector2(0.0f, 0.0f));
            uvs.Add(new Vector2(0.0f, 1.0f));
        }

        int midSplit = 3;
        if (previousDirection.magnitude > 0f && nextDirection.magnitude > 0f) {
            // Create multiple quads for the part of a path in hexagon by gradually moving away from the previous edge and the midpoint until reaching the next edge and the midpoint.
            for (int i = 1; i < midSplit; i++) {
                float segment = (float)i / midSplit;

                float previousSubpoint = GetPoint(previousPoint.x, hexPoint.x, segment);
                float previousSubpointZ = GetPoint(previousPoint.z, hexPoint.z, segment);
                float nextSubpoint = GetPoint(hexPoint.x, nextPoint.x, segment);
                float nextSubpointZ = GetPoint(hexPoint.z, nextPoint.z, segment);

                var subpoint = new Vector3(GetPoint(previousSubpoint, nextSubpoint, segment), 0, GetPoint(previousSubpointZ, nextSubpointZ, segment));
                var subpointCross = previousDirectionNormalized * (1 - segment) + nextDirectionNormalized * segment;

                vertices.Add(subpoint + new Vector3(-crossDirectionNormalized.z, 0.01f, crossDirectionNormalized.x) * _width);
                vertices.Add(subpoint + new Vector3(crossDirectionNormalized.z, 0.01f, -crossDirectionNormalized.x) * _width);
                uvs.Add(new Vector2(0.5f, 0.0f));
                uvs.Add(new Vector2(0.5f, 1.0f));
            }
        }
        else {
            // End hexes get one pair at the center, so the strip stops there.
            vertices.Add(hexPoint + new Vector3(-crossDirectionNormalized.z, 0.01f, crossDirectionNormalized.x) * _width);
            vertices.Add(hexPoint + new Vector3(crossDirectionNormalized.z, 0.01f, -crossDirectionNormalized.x) * _width);
            uvs.Add(new Vector2(0.5f, 0.0f));
            uvs.Add(new Vector2(0.5f, 1.0f));
        }

        if (nextDirection.magnitude > 0f) { // current-to-next quad
            vertices.Add(nextPoint + new Vector3(-nextDirectionNormalized.z, 0.01f, nextDirectionNormalized.x) * _width);
            vertices.Add(nextPoint + new Vector3(nextDirectionNormalized.z, 0.01f, -nextDirectionNormalized.x) * _width);
            uvs.Add(new Vector2(1.0f, 0.0f));
            uvs.Add(new Vector2(1.0f, 1.0f));
        }
        int[] tris = new int[] {
            0, 2, 1, // 1.1 (prev) 
            2, 3, 1, // 2.1
            2, 4, 3, // 2.2
            4, 5, 3, // 2.3
            4, 6, 5, // 3.1
            6, 7, 5, // 3.2
        };
        List<int> triangles = new List<int>(tris);
        // Keeps two triangles for each vertex pair after the first. An inner hex has 8 vertices
        // and keeps all 18 indices, an end hex has 4 vertices and keeps 6, and a lone hex has 2
        // vertices and keeps none.
        triangles.RemoveRange((vertices.Count - 2) * 3, triangles.Count - (vertices.Count - 2) * 3);

        var mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.RecalculateNormals();
        return mesh;
    }

    Material GetPathMaterial(TerrainType type) {
        if (_pathMaterials.ContainsKey(type)) return _pathMaterials[type];

        return _pathMaterials[TerrainType.GRASS];
    }

    protected override void UpdateGeometry() {
        DestroyGeometry();
        // With fewer than two points, the old strip is still removed and nothing is drawn.
        if (_points.Count < 2) return;

        List<HexagonController> path = FindPath();
        for (int i = 0; i < path.Count; i++) {
            HexagonController hex = path[i];
            WorldHexagonController worldHex = hex.GetComponent<WorldHexagonController>();

            // Create mesh.
            GameObject pathElement = UnityHelper.CreateObject(worldHex._paths, "pathElement");
            // The new element is already a child, so the first gets offset 0 and each later path
            // on the same hex sits 0.03 higher.
            pathElement.transform.localPosition += new Vector3(0, (worldHex._paths.childCount - 1) * 0.03f, 0);
            MeshFilter pathFilter = pathElement.AddComponent<MeshFilter>();
            pathFilter.mesh = CreateMesh(path, i);

            MeshRenderer pathRenderer = pathElement.AddComponent<MeshRenderer>();
            pathRenderer.material = GetPathMaterial(worldHex.GetTerrainType());

            TerrainPathElement ele = pathElement.AddComponent<TerrainPathElement>();
            ele._path = this;
            _elements.Add(ele);
        }
    }

    public override void DestroyGeometry() {
        foreach (var ele in _elements) {
            Destroy(ele.gameObject);
        }
        _elements.Clear();
    }
}

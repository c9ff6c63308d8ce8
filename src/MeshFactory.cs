/*
 * Static helpers that build procedural meshes on the XZ plane: a flat ring, thick quads traced
 * along hexagon edges, and rotated copies of a source mesh for each set side bit. Vertex, normal,
 * UV and index lists are filled in parallel and turned into a Mesh at the end. New indices are
 * offset by the vertex count at the moment of appending, so each piece points into its own block.
 * GetRoundMesh caches results per source and flags, AddMesh and FinalizeMesh are shared with
 * subclasses, and Update swaps in test meshes on key presses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MeshFactory : MonoBehaviour
{
    private static Mesh CreateCircuit(float radius, float width, int segments = 32)
    {
        var mesh = new Mesh();
        mesh.name = "Circuit";
        var vertices = new List<Vector3>();
        var uvs = new List<Vector2>();

        var indices = new List<int>();
        var baseIndex = 0;

        // The inner and outer radii straddle radius; radius 2 with width 0.3 gives 1.85 and 2.15.
        var r1 = radius - width * 0.5f;
        var r2 = radius + width * 0.5f;

        // Runs segments + 1 times so the last vertex pair lands at 2π on top of the first, letting
        // u (the angle in radians) run from 0 to 2π without wrapping back.
        for (int i = 0; i <= segments; ++i)
        {
            var ang = (float)i / segments * Mathf.PI * 2;
            var sinAng = Mathf.Sin(ang);
            var cosAng = Mathf.Cos(ang);

            vertices.Add(new Vector3(r1 * sinAng, 0, r1 * cosAng));
            vertices.Add(new Vector3(r2 * sinAng, 0, r2 * cosAng));

            uvs.Add(new Vector2(ang, 0));
            uvs.Add(new Vector2(ang, 1));

            // Each pair after the first closes a quad with the previous pair; baseIndex points at
            // the previous pair's inner vertex.
            if(i > 0)
            {
                indices.Add(baseIndex);
                indices.Add(baseIndex + 1);
                indices.Add(baseIndex + 2);

                indices.Add(baseIndex + 1);
                indices.Add(baseIndex + 3);
                indices.Add(baseIndex + 2);

                baseIndex += 2;
            }
        }

        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = indices.ToArray();
        mesh.RecalculateNormals();
        return mesh;
    }

    static void AddLine(List<Vector3> vertices, List<Vector2> uvs, List<int> indices, Vector2 beg, Vector2 end)
    {
        var diff = end - beg;
        // Left-hand perpendicular of the segment; the quad reaches 0.2 to each side, so lines are
        // 0.4 wide. If beg equals end, the normal is zero and the quad collapses.
        var normal = new Vector2(-diff.y, diff.x).normalized;

        var index = vertices.Count;
        vertices.Add(new Vector3(beg.x - 0.2f * normal.x, 0, beg.y - 0.2f * normal.y));
        vertices.Add(new Vector3(end.x - 0.2f * normal.x, 0, end.y - 0.2f * normal.y));
        vertices.Add(new Vector3(end.x + 0.2f * normal.x, 0, end.y + 0.2f * normal.y));
        vertices.Add(new Vector3(beg.x + 0.2f * normal.x, 0, beg.y + 0.2f * normal.y));

        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(1, 1));
        uvs.Add(new Vector2(0, 1));

        indices.Add(index);
        indices.Add(index + 1);
        indices.Add(index + 3);

        indices.Add(index + 1);
        indices.Add(index + 2);
        indices.Add(index + 3);
    }

    static void AddHexBorders(List<Vector3> vertices, List<Vector2> uvs, List<int> indices, MapController map, int2 hex, int startVertex, int endVertex)
    {
        // Wraps the range so it can cross vertex 0: start 4 and end 1 become 4..7, drawing edges
        // 4-5, 5-0 and 0-1. Equal values draw nothing.
        if (endVertex < startVertex)
            endVertex += 6;
        for(int i = startVertex; i < endVertex; i++)
        {
            AddLine(vertices, uvs, indices, map.GetHexagonVertexPosition(hex.x, hex.y, i % 6), map.GetHexagonVertexPosition(hex.x, hex.y, (i + 1) % 6));
        }
    }

    public static Mesh CreateHexRing(MapController map, int x, int y, int radius)
    {
        var vertices = new List<Vector3>();
        var uvs = new List<Vector2>();
        var indices = new List<int>();
        var mesh = new Mesh();
        mesh.name = "HexRing";

        var p = new int2(x, y);
        // Walks radius steps in direction 4 to reach the first hex of the ring.
        for (var i = 0; i < radius; ++i)
            p = HexagonController.FindNeighbour(p.x, p.y, 4);

        // Each side draws the borders of the current hex, then steps in direction i. The first hex
        // of a side gets three edges ((i+3)%6 up to i) and the others get two ((i+4)%6 up to i),
        // for 6 × radius hexes in all.
        for (int i = 0; i < 6; ++i)
        {
            int direction = (i + 3) % 6;
            AddHexBorders(vertices, uvs, indices, map, p, direction, i);
            p = HexagonController.FindNeighbour(p.x, p.y, i);
            for (int j = 1; j < radius; ++j)
            {
                direction = (i + 4) % 6;
                AddHexBorders(vertices, uvs, indices, map, p, direction, i);
                p = HexagonController.FindNeighbour(p.x, p.y, i);
            }
        }

        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = indices.ToArray();
        mesh.RecalculateNormals();
        return mesh;
    }

    static Dictionary<Tuple<Mesh, int>, Mesh> _roundMeshes = new Dictionary<Tuple<Mesh, int>, Mesh>();

    static Mesh CreateRoundMesh(Mesh source, int flags)
    {
        var mesh = new Mesh();
        mesh.name = "ScriptedShore";
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uvs = new List<Vector2>();
        var indices = new List<int>();
        for (int i = 0; i < 6; ++i)
        {
            if (!UnityHelper.HasFlag(flags, (byte)Mathf.Pow(2, i)))
                continue;

            // Bit i turns its copy by (i − 1) × 60°, so bit 0 gives −60° and bit 3 gives 120°.
            var rot = Quaternion.AngleAxis(-60 + i * 60, Vector3.up);
            uvs.AddRange(source.uv);

            // Offsets the indices so this copy's triangles refer to its own vertices.
            var nextVertex = vertices.Count;
            for (int j = 0; j < source.vertexCount; ++j)
            {
                vertices.Add(rot * source.vertices[j]);
                normals.Add(rot * source.normals[j]);
            }

            for (int j = 0; j < source.triangles.Length; ++j)
                indices.Add(nextVertex + source.triangles[j]);
        }

        mesh.SetVertices(vertices);
        mesh.SetNormals(normals);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(indices, 0);
        return mesh;
    }

    public static Mesh GetRoundMesh(Mesh source, int flags)
    {
        // A mask with no sides set returns null without touching the cache.
        if (flags == 0)
            return null;

        var key = new Tuple<Mesh, int>(source, flags);
        if (!_roundMeshes.ContainsKey(key))
            _roundMeshes[key] = CreateRoundMesh(source, flags);
        return _roundMeshes[key];
    }

    protected static void AddMesh(List<Vector3> vertices, List<Vector3> normals, List<Vector2> uvs, List<int> indices, Mesh mesh, Quaternion rotation)
    {
        // The three lists stay index-aligned only if mesh has one UV per vertex.
        uvs.AddRange(mesh.uv);

        var nextVertex = vertices.Count;
        for (int j = 0; j < mesh.vertexCount; ++j)
        {
            vertices.Add(rotation * mesh.vertices[j]);
            normals.Add(rotation * mesh.normals[j]);
        }

        for (int j = 0; j < mesh.triangles.Length; ++j)
            indices.Add(nextVertex + mesh.triangles[j]);
    }
    protected static Mesh FinalizeMesh(List<Vector3> vertices, List<Vector3> normals, List<Vector2> uvs, List<int> indices)
    {
        // Normals are used as given, not recalculated.
        var outputMesh = new Mesh();
        outputMesh.SetVertices(vertices);
        outputMesh.SetNormals(normals);
        outputMesh.SetUVs(0, uvs);
        outputMesh.SetTriangles(indices, 0);
        return outputMesh;
    }

    void Update()
    {
        // K shows a ring of radius 2 and width 0.3; L shows a two-hex ring around hex (5, 5) using
        // the parent's BattleMapController.
        if (Input.GetKeyDown(KeyCode.K))
            GetComponent<MeshFilter>().mesh = CreateCircuit(2, 0.3f);
        if (Input.GetKeyDown(KeyCode.L))
        {
            var map = transform.parent.GetComponent<BattleMapController>();
            GetComponent<MeshFilter>().mesh = CreateHexRing(map, 5, 5, 2);

        }
    }
}

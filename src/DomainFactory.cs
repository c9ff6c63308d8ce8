/*
 * Builds and caches one mesh per six-bit side mask of a hexagon. For each side it picks a piece
 * mesh from whether that side and the next side are set, rotates the piece into place and stitches
 * all pieces together through the base class's AddMesh and FinalizeMesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class DomainFactory : MeshFactory
{
    public static Mesh CreateDomainMesh(List<Mesh> meshes, int flags)
    {
        // When all six bits are set (63), the result is null, and Create caches that null like any
        // other result.
        if (flags == Mathf.Pow(2, 6) - 1)
            return null;

        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uvs = new List<Vector2>();
        var indices = new List<int>();
        for (int i = 0; i < 6; ++i)
        {
            var j = i + 1;
            var isOwnerHere = UnityHelper.HasFlag(flags, (byte)Mathf.Pow(2, i));
            var isOwnerNext = UnityHelper.HasFlag(flags, (byte)Mathf.Pow(2, j % 6));
            Mesh mesh = null;
            // Example, flags 3: side 0 (bits 0 and 1 set) gets meshes[1] at 0°, side 1 gets
            // meshes[0] at 60°, side 5 gets meshes[2] at 300°, and sides 2 to 4 get nothing.
            if (isOwnerHere && isOwnerNext)
                mesh = meshes[1];
            else if (isOwnerHere && !isOwnerNext)
                mesh = meshes[0];
            else if (!isOwnerHere && isOwnerNext)
                mesh = meshes[2];
            var rot = Quaternion.AngleAxis(-60 + j * 60, Vector3.up);
            if (mesh)
                AddMesh(vertices, normals, uvs, indices, mesh, rot);
        }

        return FinalizeMesh(vertices, normals, uvs, indices);
    }

    static Dictionary<int, Mesh> _domainMeshes = new Dictionary<int, Mesh>();

    public static Mesh Create(List<Mesh> meshes, int flags)
    {
        // The cache is keyed by flags only, so the meshes list passed on the first call for a
        // given flags value decides the cached result.
        if (!_domainMeshes.ContainsKey(flags))
            _domainMeshes[flags] = CreateDomainMesh(meshes, flags);
        return _domainMeshes[flags];
    }
}

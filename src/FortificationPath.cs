/*
 * Rebuilds geometry along a control-point path. For each consecutive pair of points it asks the
 * grandparent map for a ranged path and calls CreateWall on each hex strictly between the two
 * ends. The walls kept in _walls are destroyed before every rebuild.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;


public class FortificationPath : MapPath {

    public PlayerController _owner;
    List<FortificationController> _walls;

    protected override void Awake()
    {
        base.Awake();
        _walls = new List<FortificationController>();
    }

    void CreateWall(GameObject hexagon, Vector3 direction, int index, bool linkToPrev)
    {
    }

    protected override void UpdateGeometry()
    {
        DestroyGeometry();

        if (_points.Count < 2)
            return;

        // The map is expected two levels above this path in the hierarchy.
        MapController map = transform.parent.parent.GetComponent<MapController>();

        int wallIndex = 0;
        for (int i = 0; i < _points.Count; ++i)
        {
            PathControlPoint prev = i > 0 ? _points[i - 1] : null;
            PathControlPoint curr = _points[i];
            PathControlPoint next = i < _points.Count - 1 ? _points[i + 1] : null;

            // The first point only serves as the start of the first segment.
            if (i == 0)
                continue;

            Vector3 direction = (curr.transform.position - prev.transform.position).normalized;
            // Rotates the segment direction by a quarter turn in the horizontal plane, giving a
            // vector perpendicular to the segment.
            direction = new Vector3(-direction.z, direction.y, direction.x);
            
            Path path = map.FindPath(_points[i - 1]._hexagon, _points[i]._hexagon, Path.PathType.RANGED);
            // The end hexes are skipped. wallIndex keeps counting across segments, and linkToPrev
            // is false only for the first inner hex of each segment.
            for (int j = 1; j < path._path.Count - 1; ++j)
            {
                CreateWall(path._path[j], direction, wallIndex, j > 1);
                ++wallIndex;
            }
        }
    }

    public override void DestroyGeometry()
    {
        foreach (FortificationController wall in _walls)
            Destroy(wall.gameObject);

        _walls.Clear();
    }
};

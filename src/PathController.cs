/*
 * Draws path previews as child objects of this transform. Ranged paths get a rising arc mesh
 * toward the target; move and melee paths get per-hex prefab markers coloured by reachability and
 * attack count. ShowPath is the entry point: it skips redrawing while the path object and the
 * unit's Moves are unchanged, and otherwise calls HidePath to destroy every child before building
 * the new preview. _lastPath and _lastMovement hold that comparison state, and HidePath clears
 * them.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PathController : MonoBehaviour
{
    Path _lastPath = null;
    int _lastMovement = 0;

    float _rangedPathRadius = 0.1f;
    float _rangedPathRiseRatio = 0.1f;
    float _rangedPathDivision = 0.1f;

    Mesh CreateRangedPathMesh(float length, bool balisticCurve)
    {
        // The sample count is length / 0.1, truncated; length 1.25 gives 12 segments, 26 vertices
        // and 72 indices.
        int segments = (int)(length / _rangedPathDivision);
        int vertices = (segments + 1) * 2;
        Mesh mesh = new Mesh();
        mesh.name = "RangedPathMesh";
        Vector3[] positions = new Vector3[vertices];
        Vector2[] uvs = new Vector2[vertices];
        int[] triangles = new int[segments * 6];

        for (int i = 0; i <= segments; ++i)
        {
			float t = (float)i / segments; 
            float dist = t * length;
            // Sine arc that is zero at both ends and peaks at t = 0.5 with height length × 0.1,
            // which is 0.125 for length 1.25.
            float height = Mathf.Sin (t * Mathf.PI) * length * _rangedPathRiseRatio;

            // The half-width grows from a third of _rangedPathRadius at the shooter to the full
            // radius at the target.
            float radiusScale = Mathf.Lerp(0.33f, 1, t);
            float radius = radiusScale * _rangedPathRadius;
            int vertex = i * 2;
            positions[vertex] = new Vector3 (-radius, height, dist);
            positions[vertex + 1] = new Vector3 (radius, height, dist);
            uvs[vertex] = new Vector2 (t, 0);
            uvs[vertex + 1] = new Vector2 (t, 1);
        }

        // Two triangles per quad between sample i and sample i + 1, built from the left and right
        // vertices of each.
        int[] order = {0, 2, 3, 0, 3, 1};

        for(int i = 0; i < segments; ++i)
        {
            for (int j = 0; j < 6; ++j)
                triangles [i * 6 + j] = i * 2 + order [j];
        }


        mesh.vertices = positions;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals ();
        return mesh;
   }

    void CreateRangedPath(GameUIController ui, Path path, bool canBeBlocked)
    {
        HexagonController begin = path._path [0].GetComponent<HexagonController> ();
        HexagonController end = path._path [path.GetLength () - 1].GetComponent<HexagonController> ();

        Vector3 beginPos = begin.GetPosition ();
        Vector3 endPos = end.GetPosition(); 
        Vector3 diff = Vector3.Normalize (endPos - beginPos);

        GameObject newPath = new GameObject("rangedPathGenerated");
        // The mesh runs along local Z, so turning the object to face end lays the arc from shooter
        // to target, 0.5 above the start.
        newPath.transform.position = beginPos + new Vector3(0, 0.5f, 0);
        newPath.transform.rotation = Quaternion.LookRotation (diff, Vector3.up);
        newPath.transform.SetParent(this.transform);
        newPath.layer = LayerMask.NameToLayer("GUI");

        MeshFilter mf = (MeshFilter)newPath.AddComponent(typeof(MeshFilter));
        mf.mesh = CreateRangedPathMesh (Vector3.Distance(beginPos, endPos), false);

        MeshRenderer mr = (MeshRenderer)newPath.AddComponent(typeof(MeshRenderer));
        mr.shadowCastingMode = ShadowCastingMode.Off;
        mr.receiveShadows = false;

        Material material = (Material)Resources.Load("path/rangedPathMaterial", typeof(Material));
        mr.material = material;


        if (canBeBlocked)
        {
            // Only hexes strictly between shooter and target are checked; the first intermediate
            // hex is flagged to BlocksRanged by passing i == 1.
            for (int i = 1; i < path.GetLength() - 1; ++i)
            {
                HexagonController hex = path.Get(i);
                if (AttackAbility.BlocksRanged(hex, i == 1))
                    IconElement.Create(ui, transform, hex.GetPosition() + new Vector3(0, 0.7f, 0));
            }
        }

        TargetCursor.Create(end, transform);
    }

    OwnedObjectController GetBlockingObject(HexagonController hex)
    {
        // An occupant's OwnedObjectController takes precedence; a WorldHexagonController guard is
        // the fallback.
        OwnedObjectController blocker = hex != null && hex.OccupiedBy != null ? hex.OccupiedBy.GetComponent<OwnedObjectController>() : null;
        if (blocker == null)
        {
            WorldHexagonController worldHex = hex.GetComponent<WorldHexagonController>();
            blocker = worldHex != null ? worldHex.GuardedBy : null;
        }
        return blocker;
    }

    int FindStartIndex(MovingUnitController unit, Path path)
    {
        // Starts after the hex the unit stands on, or at 1 if the unit is not on the path, so the
        // unit's own hex gets no marker.
        for (int i = 0; i < path.GetLength (); ++i)
        {
            if ((path.Get(i).OccupiedBy == unit))
                return i + 1;
        }
        return 1;
    }

    void CreateMovePath(MovingUnitController unit, Path path)
    {
        Material movePathElement = Resources.Load<Material>("path/moveElementMaterial");

        int len = path.GetLength ();
        OwnedObjectController lastAttacked = null;
        bool previousReachable = true;
        // True when the final hex has a blocker, through Unity's object-to-bool conversion.
        bool moveEndBlocked = GetBlockingObject (path.Get(len - 1));
        int totalRequired = 0;

        for (int i = FindStartIndex(unit, path); i < len; ++i)
        {
            // Cost accumulates from the hex being left, so reaching hex i has charged hexes start
            // − 1 through i − 1.
            totalRequired += path.Get (i - 1).MoveCost (null);
            HexagonController hex = path.Get(i);
            OwnedObjectController blockedBy = GetBlockingObject (hex);
            bool isBlocked = blockedBy != null;
            bool isReachable = unit.Moves - totalRequired >= 0;
            // True for any unit without an ArmyController; that branch later treats the unit as a
            // BattleUnitController.
            bool isUnit = unit.GetComponent<ArmyController>() == null;

            string prefabName = "moveElementPrefab";

            if (i == len - 1)
            {
                prefabName = "moveEndPrefab";
                // An army whose end hex is out of reach and unblocked gets a wooden pin built from
                // path.CalcNumTurns(unit).
                if (!isUnit && !isReachable && !isBlocked)
                {
                    WoodenPinController.Create(transform, hex.GetPosition(), path.CalcNumTurns(unit));
                }
            }
            else if (!isUnit && blockedBy != null && blockedBy != lastAttacked && blockedBy.GetOwner() != unit.GetOwner())
            {
                // An army path gets an attack marker on a hex held by another owner's object,
                // unless that object received the latest marker. The second-to-last hex is skipped
                // when the end hex is itself blocked.
                if (!moveEndBlocked || i != len - 2)
                {
                    GameObject attack = UnityHelper.CreatePrefab("path/attackElementPrefab", transform, "attackElement");
                    attack.transform.position = hex.GetPosition();
                    lastAttacked = blockedBy;
                }
            }

            GameObject element = UnityHelper.CreatePrefab("path/" + prefabName, transform, "pathElement");
            element.transform.position = hex.GetPosition();
            element.transform.localPosition += new Vector3(0, 0.05f, 0);
            var renderer = element.GetComponent<Renderer>();
            // Each element gets its own material copy, so setting its texture leaves the shared
            // asset unchanged; HidePath destroys these copies.
            renderer.material = new Material(movePathElement);

            string color = isReachable ? "Yellow" : "Gray";

            if (isUnit)
            {
                element.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                var battleUnit = unit as BattleUnitController;
                var mainAttackAbility = battleUnit.MainAttackAbility as AttackAbility;
                // On the first hex, previousReachable reflects whether the unit still has action
                // points.
                if (i == 1)
                    previousReachable = battleUnit.GetActionPoints(0) > 0;
                bool nextIsUnit = i == len - 1 && isBlocked;
                // When the final hex holds a blocker, its move cost is subtracted before attacks
                // are counted.
                int movesLeft = nextIsUnit ? totalRequired - hex.MoveCost(null) : totalRequired;

                // An unreachable hex shows one attack only when it is a blocked final hex directly
                // after a reachable one; otherwise it shows none.
                int numAttacks = isReachable ? mainAttackAbility.CalcNumAttacks(battleUnit, movesLeft) : nextIsUnit && previousReachable ? 1 : 0;

                // Mapping: 0 gives Gray, 1 gives Orange, 3 gives Green, and anything else,
                // including 2, gives Yellow.
                switch(numAttacks)
                {
                    case 0:
                        color = "Gray"; break;
                    case 1:
                        color = "Orange"; break;
                    case 3:
                        color = "Green"; break;
                    default:
                        color = "Yellow"; break;
                }
            }

            renderer.material.mainTexture = Resources.Load<Texture>("path/moveElement" + color);
            // Carries this hex's reachability into the next iteration.
            previousReachable = isReachable;
        }
    }

    public void ShowPath(GameUIController ui, MovingUnitController unit, Path path)
    {
        // A null path also matches a stored null, so repeated empty requests at equal Moves do
        // nothing.
        if (path == this._lastPath && unit.Moves == _lastMovement)
            return;

        HidePath();
        // A path of one hex or fewer only clears the preview.
        if (path != null && path.GetLength() > 1)
        {
            if (path._type == Path.PathType.RANGED)
            {
                var battleUnit = unit.GetComponent<BattleUnitController>();
                // A ranged shot can be blocked unless the unit has GuidedArrows or
                // AttackAbility.ShootingFromHigherGround holds; nothing is drawn if the unit has
                // no action points.
                bool isBlockable = !battleUnit.HasPassive<GuidedArrows>() && !AttackAbility.ShootingFromHigherGround(path);

                if (battleUnit.GetActionPoints(0) > 0)
                    CreateRangedPath(ui, path, isBlockable);
            }
            else if (path._type == Path.PathType.MEELE || path._type == Path.PathType.MOVE)
            {
                CreateMovePath(unit, path);
            }
        }
        // Recorded after drawing, so the next identical call returns early.
        _lastMovement = unit.Moves;
        this._lastPath = path;
    }

    public void HidePath()
    {
        // Clearing the stored state forces the next ShowPath call to redraw.
        _lastMovement = 0;
        _lastPath = null;
        foreach (Transform child in transform)
        {
            // Move path elements hold their own material copies (CreateMovePath).
            if (child.name == "pathElement")
                Destroy(child.GetComponent<Renderer>().sharedMaterial);
            // Unity defers Destroy to the end of the frame, so iterating the children while
            // destroying them still visits each one.
            Destroy(child.gameObject);
        }
    }
}

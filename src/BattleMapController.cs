using UnityEngine;

/// <summary>
/// The map of the tactical battle: a grid of BattleHexagonControllers made anew for each battle.
/// </summary>
public class BattleMapController : MapController
{
    public GameObject _battleMapHexagon;

    /// <summary>
    /// World position of the middle of the last generated battle map, where the camera starts.
    /// </summary>
    public static Vector3 MapCenter { get; private set; }

    public override void Generate(int width, int height)
    {
        Clear();
        GenerateHexagonGrid<BattleHexagonController>(_battleMapHexagon, width, height, 0.5f, hex => { });
        MapCenter = (GetHex(0, 0).transform.position + GetHex(width - 1, height - 1).transform.position) * 0.5f;
    }
}

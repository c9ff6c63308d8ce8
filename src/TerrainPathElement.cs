/*
 * Links a path mesh object back to the TerrainPath that built it.
 */
using UnityEngine;

public class TerrainPathElement : MonoBehaviour
{
    public TerrainPath _path;
}

/*
 * Turns six editor-set flags into the hex-neighbour offsets an object blocks. Flag i picks the
 * i-th cube-coordinate direction in _cubeCoordinates, so for example setting only flag 1 yields a
 * single offset of (1, 0, -1).
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FieldsProperty
{
    public bool[] _fields = new bool[6];
}

public class BlockedFieldsController : MonoBehaviour {
    public bool _blockedBlock= true;
    public bool _blockedRedirect = true;
    public FieldsProperty _blockedFields = new FieldsProperty();

    /// <summary>
    /// Each entry's components sum to zero, making them the six cube-coordinate neighbour
    /// directions, in the same order as the flags.
    /// </summary>
    int3[] _cubeCoordinates = new int3[]
    {
        new int3 (0, 1, -1),
        new int3 (1, 0, -1),
        new int3 (-1, 1, 0),
        new int3 (1, -1, 0),
        new int3 (-1, 0, 1),
        new int3 (0, -1, 1),
    };

    public List<int3> GetBlockedFields() {
        List<int3> cubeCoords = new List<int3>();

        for(int i = 0; i < 6; ++i)
        {
            if (_blockedFields._fields[i])
                cubeCoords.Add(_cubeCoordinates[i]);
        }

        return cubeCoords;
    }

}

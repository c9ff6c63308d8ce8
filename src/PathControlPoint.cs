/*
 * A control point that records which hexagon it sits on, set through SetHexagon or the public
 * field.
 */
using UnityEngine;

public class PathControlPoint : MonoBehaviour
{
    /**************
     * Variables:
     *************/
    public HexagonController _hexagon;

    /**************
     * Public:
     *************/
    public void SetHexagon(HexagonController hexagon)
    {
        _hexagon = hexagon;
    }
}

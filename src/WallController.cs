/*
 * A static fortification that always blocks its own hex, on top of whatever the base rule blocks.
 */
using UnityEngine;

public class WallController : FortificationController
{
    public override bool IsStaticObject() {
        return true;
    }

    public override bool Blocks(HexagonController hex) {
        return _hex == hex || base.Blocks(hex);
    }
}

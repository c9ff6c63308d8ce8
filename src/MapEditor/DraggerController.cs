using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// A drag handle that is no map object: it only snaps onto the hexagon it is dropped on, under it as
    /// EditorBattleMap.LayoutArmies places it.
    /// </summary>
    public class DraggerController : MonoBehaviour
    {
        public void SetHexagon(GameObject hexagon)
        {
            transform.SetParent(hexagon.transform, false);
            transform.localPosition = Vector3.zero;
        }
    }
}

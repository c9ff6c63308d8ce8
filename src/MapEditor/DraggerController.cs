using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// A drag handle that is no map object: it only snaps onto the hexagon it is dropped on.
    /// </summary>
    public class DraggerController : MonoBehaviour
    {
        public void SetHexagon(GameObject hexagon)
        {
            transform.position = hexagon.GetComponent<HexagonController>().GetPosition();
        }
    }
}

/*
 * Adds a gold entry under _resoures for an item's gold cost; zero or negative gold adds nothing.
 */
using UnityEngine;

public class PanelItem : MonoBehaviour
{
    public Transform _resoures;

    protected void SetResources(Town.Item item, string color = null)
    {
        if (item._gold > 0)
            PanelItemResource.Create(_resoures, "gold", item._gold, color);
    }
}

/*
 * Kingdom panel row for one town. SetTown looks up the label, stores the town and the world UI,
 * and labels the row with the town's faction name. Clicking the row selects that town in the world
 * UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace KingdomPanel
{
    public class TownItemController : MonoBehaviour, IPointerClickHandler
    {
        public void SetTown(Transform town, GameUIController ui)
        {
            _label = transform.Find("label").GetComponent<Text>();
            _town = town.GetComponent<TownController>();
            _guiController = (WorldUIController)ui;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            _label.text = "Town of " + _town.GetFaction().GetName();
        }


        public void OnPointerClick(PointerEventData eventData)
        {
            _guiController.SelectTown(_town, true);
        }


        private WorldUIController _guiController;

        private TownController _town;

        private Text _label;
    }
}

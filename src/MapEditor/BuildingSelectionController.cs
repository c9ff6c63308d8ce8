/*
 * A building row in the town panel. A click flips its toggle, and OnChange has an empty body, so a
 * flip changes nothing but the toggle itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    public class BuildingSelectionController : MonoBehaviour
    {
        /**************
         * Variables:
         *************/
        public TownSelectionController _parent;
        public Text _name;
        public Toggle _toggle;

        /**************
         * Public:
         *************/
        public void OnClick()
        {
            _toggle.isOn = !_toggle.isOn;
        }

        public void OnChange()
        {

        }
    }
}

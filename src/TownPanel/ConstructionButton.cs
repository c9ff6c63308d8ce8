/*
 * Base for the town panel's construction buttons. Subclasses fill the label, price and days texts
 * in Refresh, and ShowHint opens a hint centred on the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TownPanel
{
    public class ConstructionButton : MonoBehaviour
    {
        public Button _button;

        public Text _text;

        public Text _price;

        public Text _days;

        public virtual void Refresh(TownController town)
        {
        }

        public void ShowHint(string text)
        {
            Vector2 positionOnCanvas = Modal.HintableItem.GetPositionOnCanvas(_button.transform, new Vector2(0.5f, 0.5f));
            Modals.Open(Modal.SimpleHint.Create(text, positionOnCanvas, 0f));
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace ArmyPanel
{
    /// <summary>
    /// A fill image over the army panel, shown and hidden with its object.
    /// </summary>
    public class Bar : MonoBehaviour
    {
        public Image _image;

        protected bool _isVisible = false;

        public bool IsVisible() { return _isVisible; }

        public void Show()
        {
            _isVisible = true;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _isVisible = false;
            gameObject.SetActive(false);
        }
    }
}

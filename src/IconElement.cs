/*
 * World-anchored icon on the game UI. Create places the icon under the UI's transform and builds
 * an invisible DummyElement at the given world position under the parent. Every frame the icon
 * moves to a point half a unit above that dummy. When the dummy is destroyed it destroys the icon
 * too, so destroying the parent object also removes the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconElement : MonoBehaviour
{
    public class DummyElement : MonoBehaviour
    {
        public static Transform Create(IconElement element, Transform parent, Vector3 position)
        {
            var dummy = new GameObject("rangedPathBlock");
            dummy.transform.SetParent(parent);
            dummy.transform.position = position;

            var dummyModal = dummy.gameObject.AddComponent<DummyElement>();
            dummyModal._element = element.gameObject;
            return dummyModal.transform;
        }

        void OnDestroy()
        {
            Destroy(_element);
        }

        private GameObject _element;
    }


    public static IconElement Create(GameUIController ui, Transform parent, Vector3 position)
    {
        IconElement element = UnityHelper.CreatePrefab("gui/modals/iconElementPrefab").GetComponent<IconElement>();
        element.transform.SetParent(ui.transform);
        element.transform.localPosition = Vector3.zero;
        element.transform.localScale = Vector3.one;
        element._target = DummyElement.Create(element, parent, position);
        return element;
    }

    private void Update()
    {
        transform.localPosition = Modals.GetAnchoredPosition(_target.position + new Vector3(0.0f, 0.5f, 0.0f), new Vector2(0.5f, 0.5f));
    }

    [SerializeField]
    private Image _icon;

    private Transform _target;
}

/*
 * One row of the kingdom panel for a single army, showing the main unit's icon, the counts of
 * level 1, 2 and 3 units, and a move bar. SetArmy must run first, because it looks up the child
 * objects and stores the army that Update and the click handler read. Update feeds the army's
 * remaining share of moves into this row's own copy of the bar material. A click selects the army
 * in the world UI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace KingdomPanel
{
    public class ArmyItemController : MonoBehaviour, IPointerClickHandler
    {
        public void SetArmy(Transform army, Transform parent, GameUIController ui)
        {
            _army = army.GetComponent<ArmyController>();
            _image = transform.Find("unit").GetComponent<Image>();
            // The cast throws if the UI controller passed in is not a WorldUIController.
            _guiController = (WorldUIController)ui;

            transform.SetParent(parent);
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            UnitStats hero = _army.GetMainUnit();
            SetIcon(hero.Name);

            Image bar = transform.Find("moveBar").GetComponent<Image>();
            // Copying the material lets each row's bar show its own progress instead of every row
            // sharing one value.
            bar.material = _moveBarMaterial = new Material(bar.material);

            SetLevel(_army.GetUnitsCount((a) => a._desc.Level == 1), _level1, _levelIcon1);
            SetLevel(_army.GetUnitsCount((a) => a._desc.Level == 2), _level2, _levelIcon2);
            SetLevel(_army.GetUnitsCount((a) => a._desc.Level == 3), _level3, _levelIcon3);
        }

        //
        // клик
        //
        public void OnPointerClick(PointerEventData eventData)
        {
            _guiController.SelectUnit(_army.gameObject, true);
        }


        public void Update()
        {
            if (_moveBarMaterial != null)
                _moveBarMaterial.SetFloat("_progress", (float)_army.Moves / _army.GetMaxMoves());
        }

        // The item's own material copy goes with the item.
        private void OnDestroy()
        {
            Destroy(_moveBarMaterial);
        }


        private void SetIcon(String type)
        {
            Sprite sprite = Resources.Load("icons/units/" + type, typeof(Sprite)) as Sprite;
            _image.sprite = sprite;
        }


        private void SetLevel(int count, Text text, Image icon)
        {
            bool isEmpty = count == 0;
            // An empty level shows no number and a gray icon.
            text.text = isEmpty ? string.Empty : count.ToString();
            icon.color = isEmpty ? Color.gray : Color.white;
        }


        public Text _level1;

        public Text _level2;

        public Text _level3;

        public Image _levelIcon1;

        public Image _levelIcon2;

        public Image _levelIcon3;

        private Image _image;

        private WorldUIController _guiController;

        private ArmyController _army;

        private Material _moveBarMaterial;
    }
}

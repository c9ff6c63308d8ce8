/*
 * One row of the town's recruit list. Set fills the name, price, icon and production counts from a
 * unit. The buy button runs the caller's callback and then refreshes the production counts. Every
 * frame, the icon slides and scales with the row's scroll position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TownPanel
{
    public class UnitItem : MonoBehaviour
    {
        public delegate void Callback();

        private Town.Unit _unit;

        private Faction _faction;

        private TownController _town;

        public Text _name;

        public Image _icon;

        public Button _buyButton;

        public Text _price;

        public Text _production;

        public Text _productionMax;

        private Callback _onBuyCallback;

        public RectTransform _scrollRectTransform;

        public Town.Unit GetUnit()
        {
            return _unit;
        }

        public void Set(Faction faction, TownController town, Town.Unit unit, Callback onBuyCallback = null)
        {
            _unit = unit;
            _town = town;
            _faction = faction;
            _onBuyCallback = onBuyCallback;
            _name.text = unit.GetTitle();
            _price.text = unit._gold.ToString();
            _icon.sprite = Resources.Load("icons/units/" + unit._name, typeof(Sprite)) as Sprite;
            UpdateProduction();
        }

        private void UpdateProduction()
        {
            _production.text = _unit._production.ToString();
            _productionMax.text = "/" + _unit._productionMax;
        }

        public void OnShowExtendedInfo()
        {
            UnitStats unit = UnitStatsProvider.GetUnit(_faction, _unit._name);
            Modals.Open(UnitStatsWindow.Create(unit, null, true));
        }

        public void OnBuyButton()
        {
            if (_onBuyCallback != null)
            {
                _onBuyCallback();
            }
            // Production is redrawn after the callback so that any change the purchase made is
            // shown.
            UpdateProduction();
        }

        public void InsufficienceResources(int gold)
        {
            // Flashes the price when the given gold is below the unit's cost, and flashes the
            // production count when none is left. Both can flash at once.
            if (gold < _unit._gold)
            {
                FX.IntervalEffect.Create<FX.InsufficientResourcesEffect>(_price.gameObject);
            }
            if (_unit._production == 0)
            {
                FX.IntervalEffect.Create<FX.InsufficientResourcesEffect>(_production.transform.gameObject);
            }
        }

        public void Update()
        {
            float scrollHeight = _scrollRectTransform.sizeDelta.y;
            RectTransform row = transform as RectTransform;
            RectTransform layout = transform.parent as RectTransform;
            float position = row.anchoredPosition.y + layout.anchoredPosition.y - 100f;
            // Position is the row's offset plus the layout's offset, shifted by 100, and fraction
            // is how far that lies into the scroll area, clamped to 0..1. With a scroll height of
            // 400 and a combined y of -200, fraction is 300/400 = 0.75 and sway is sin(0.75π) -
            // 0.25 ≈ 0.457. The icon then moves about 41 to the right and scales to about 0.99.
            float fraction = Mathf.Clamp(-position, 0f, scrollHeight) / scrollHeight;
            float sway = Mathf.Sin((float)Math.PI * fraction) - 0.25f;
            RectTransform iconFrame = _icon.transform.parent as RectTransform;
            iconFrame.anchoredPosition = new Vector3(sway * 90f, 0f);
            // Lerp clamps t at 0, so the scale stays at 0.9 while sway is negative.
            iconFrame.localScale = Vector3.Lerp(new Vector3(0.9f, 0.9f, 0.9f), new Vector3(1.1f, 1.1f, 1.1f), sway);
        }
    }
}

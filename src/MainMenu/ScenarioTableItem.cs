using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MainMenu
{
	public class ScenarioTableItem : MapTableItem
	{
		private bool _disabled;
		public override void Disable()
		{
			base.Disable();
			this._disabled = true;
		}
		public override void OnPointerClick(PointerEventData eventData)
		{
			base.OnPointerClick(eventData);
			if (this._disabled)
			{
				// Places the hint at the item's bottom-right corner: half the size, with y
				// flipped.
				Vector2 b = (base.transform as RectTransform).sizeDelta * 0.5f;
				b[1] *= -1f;
				Vector2 v = global::Modal.HintableItem.GetPositionOnCanvas(base.transform, new Vector2(0.5f, 0.5f));
				Modals.Open(global::Modal.SimpleHint.Create(Localization.Get("$GUI_RESTRICTION_DEMO", null), v + b, 1f));
			}
		}
		public override void Select(bool b)
		{
			ScenarioTable scenarioTable = this._table as ScenarioTable;
			Image component = base.GetComponent<Image>();
			if (this._disabled)
			{
				component.sprite = scenarioTable._imageDisabled;
			}
			else
			{
				component.sprite = ((!b) ? scenarioTable._imageUnselected : scenarioTable._imageSelected);
			}
		}
		/// <summary>
		/// Disabled items always sort after enabled ones, whatever the sort key.
		/// </summary>
		public override int Compare(TableItemController item, TableItemController.Type type)
		{
			ScenarioTableItem component = base.GetComponent<ScenarioTableItem>();
			ScenarioTableItem component2 = item.GetComponent<ScenarioTableItem>();
			if (component._disabled && !component2._disabled)
			{
				return 1;
			}
			if (!component._disabled && component2._disabled)
			{
				return -1;
			}
			return base.Compare(item, type);
		}
	}
}

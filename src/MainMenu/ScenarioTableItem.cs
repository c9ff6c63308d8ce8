/*
 * A map row that can be marked disabled. Disabled rows always show the disabled sprite and show a
 * demo restriction hint when clicked. In sorting they come after every enabled row, and the base
 * comparison orders rows within each group.
 */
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
				// Half the row size with y negated is added to the row's centre. For example, a
				// 400×30 row gives an offset of (200, -15).
				Vector2 offset = (transform as RectTransform).sizeDelta * 0.5f;
				offset[1] *= -1f;
				Vector2 position = global::Modal.HintableItem.GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
				Modals.Open(global::Modal.SimpleHint.Create(Localization.Get("$GUI_RESTRICTION_DEMO"), position + offset, 1f));
			}
		}
		public override void Select(bool selected)
		{
			ScenarioTable scenarioTable = this._table as ScenarioTable;
			Image image = GetComponent<Image>();
			if (this._disabled)
			{
				image.sprite = scenarioTable._imageDisabled;
			}
			else
			{
				image.sprite = (selected ? scenarioTable._imageSelected : scenarioTable._imageUnselected);
			}
		}
		public override int Compare(TableItemController item, TableItemController.Type type)
		{
			ScenarioTableItem thisItem = GetComponent<ScenarioTableItem>();
			ScenarioTableItem otherItem = item.GetComponent<ScenarioTableItem>();
			// A positive result places this row after the other, so disabled rows sink to the
			// bottom.
			if (thisItem._disabled && !otherItem._disabled)
			{
				return 1;
			}
			if (!thisItem._disabled && otherItem._disabled)
			{
				return -1;
			}
			return base.Compare(item, type);
		}
	}
}

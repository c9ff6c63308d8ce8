/*
 * A table of map rows that reports each selection to SelectScenarioPage. It can ignore SelectItem
 * calls while selection is disabled, stacks rows vertically, and sorts them by name, players or
 * size. Sorting reorders the row transforms and then reselects the selected row at its new index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class ScenarioTable : TableController
	{
		/// <summary>
		/// Adapts row comparison to IComparer by calling the first row's Compare with a fixed sort
		/// key.
		/// </summary>
		private class ItemsSorter : IComparer<Transform>
		{
			private TableItemController.Type _type;
			public ItemsSorter(TableItemController.Type type)
			{
				this._type = type;
			}
			public int Compare(Transform i1, Transform i2)
			{
				TableItemController item1 = i1.GetComponent<TableItemController>();
				TableItemController item2 = i2.GetComponent<TableItemController>();
				return item1.Compare(item2, this._type);
			}
		}
		public SelectScenarioPage _page;
		public Sprite _imageSelected;
		public Sprite _imageUnselected;
		public Sprite _imageDisabled;
		private bool _selectionEnabled;
		public float _itemsOffset = 30f;
		protected override void OnItemSelect(Transform selection)
		{
			// Base selection runs first; then the page reads the chosen map.
			base.OnItemSelect(selection);
			this._page.OnMapSelect(selection);
		}
		public void EnableSelection(bool value)
		{
			this._selectionEnabled = value;
		}
		/// <summary>
		/// While selection is disabled, every index is ignored, including the reselection done
		/// after a sort.
		/// </summary>
		public override void SelectItem(int index)
		{
			if (this._selectionEnabled)
			{
				base.SelectItem(index);
			}
		}
		public void LayoutItems()
		{
			RectTransform rect = this._items.GetComponent<RectTransform>();
			// Height is the offset times the row count, for example 10 rows at 30 gives 300. The
			// anchored y of -150 shifts the block down by half that height.
			rect.sizeDelta = new Vector2(0f, this._itemsOffset * this._items.childCount);
			rect.anchoredPosition = new Vector2(0f, -this._itemsOffset * (this._items.childCount / 2f));
		}
		public void SortByName()
		{
			ScenarioTable.ItemsSorter comparer = new ScenarioTable.ItemsSorter(TableItemController.Type.NAME);
			this.Sort(comparer);
		}
		public void SortByPlayers()
		{
			ScenarioTable.ItemsSorter comparer = new ScenarioTable.ItemsSorter(TableItemController.Type.PLAYERS);
			this.Sort(comparer);
		}
		public void SortBySize()
		{
			ScenarioTable.ItemsSorter comparer = new ScenarioTable.ItemsSorter(TableItemController.Type.SIZE);
			this.Sort(comparer);
		}
		public void Sort(IComparer<Transform> comparer)
		{
			List<Transform> items = new List<Transform>();
			foreach (Transform item in this._items)
			{
				items.Add(item);
			}
			items.Sort(comparer);
			foreach (Transform item in items)
			{
				// Moving each item to the end in sorted order leaves the siblings in that order.
				item.SetAsLastSibling();
			}
			if (this._selection)
			{
				// Reselects at the row's new index; SelectItem is used, so this is skipped while
				// selection is disabled.
				this.SelectItem(this._selection.transform.GetSiblingIndex());
			}
		}
	}
}

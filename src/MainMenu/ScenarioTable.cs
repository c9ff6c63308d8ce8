using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	/// <summary>
	/// Scenario list; selection can be locked, which the demo uses to keep the first item selected.
	/// </summary>
	public class ScenarioTable : TableController
	{
		private class ItemsSorter : IComparer<Transform>
		{
			private TableItemController.Type _name;
			public ItemsSorter(TableItemController.Type type)
			{
				this._name = type;
			}
			public int Compare(Transform i1, Transform i2)
			{
				TableItemController component = i1.GetComponent<TableItemController>();
				TableItemController component2 = i2.GetComponent<TableItemController>();
				return component.Compare(component2, this._name);
			}
		}
		public SelectScenarioPage _page;
		public Sprite _imageSelected;
		public Sprite _imageUnselected;
		public Sprite _imageDisabled;
		private bool _selectionEnabled;
		/// <summary>
		/// Item height in pixels, used to size and centre the list.
		/// </summary>
		public float _itemsOffset = 30f;
		protected override void OnItemSelect(Transform selection)
		{
			base.OnItemSelect(selection);
			this._page.OnMapSelect(selection);
		}
		public void EnableSelection(bool value)
		{
			this._selectionEnabled = value;
		}
		public override void SelectItem(int index)
		{
			if (this._selectionEnabled)
			{
				base.SelectItem(index);
			}
		}
		public void LayoutItems()
		{
			RectTransform component = this._items.GetComponent<RectTransform>();
			component.sizeDelta = new Vector2(0f, this._itemsOffset * (float)this._items.childCount);
			// Shifts the list down by half its height; e.g. 10 items at 30 gives height 300 and y
			// -150.
			component.anchoredPosition = new Vector2(0f, -this._itemsOffset * ((float)this._items.childCount / 2f));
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
			List<Transform> list = new List<Transform>();
			foreach (Transform transform in this._items)
			{
				list.Add(transform);
			}
			list.Sort(comparer);
			foreach (Transform transform2 in list)
			{
				// Rebuilds the hierarchy order from the sorted list, because order on screen
				// follows sibling order.
				transform2.SetAsLastSibling();
			}
			// Selects again at the new index so the selection state follows the item after
			// sorting.
			if (this._selection)
			{
				this.SelectItem(this._selection.transform.GetSiblingIndex());
			}
		}
	}
}

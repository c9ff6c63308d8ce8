/*
 * Open adds one row per map text asset under maps/world, skipping names that start with
 * "disabled_" or "_demo". It then lays out and sorts the rows and selects the first. In the demo
 * build, the _demo map is added first as the only selectable row, and table selection is then
 * locked. Each selection fills the shared ScenarioContent, which Next passes on, and Close clears
 * the rows so the next Open starts empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class SelectScenarioPage : PageController
	{
		public PageController _nextPage;
		public Button _nextButton;
		public ScenarioTable _table;
		public Text _labelName;
		public Text _labelSize;
		public Text _labelPlayers;
		private ScenarioContent _content;
		private void CreateItem(TextAsset mapText, bool selectable)
		{
			GameObject item = UnityHelper.CreatePrefab("mainMenu/mapItemPrefab", this._table.transform, null);
			MapTableItem mapItem = item.GetComponent<MapTableItem>();
			mapItem.LoadFromXml(mapText.text);
			if (!selectable)
			{
				mapItem.Disable();
			}
			this._table.AddItem(item);
		}
		public override void Open(PageContent content)
		{
			base.Open(content);
			// True in the demo build, where every map except _demo is created disabled.
			bool flag = BuildConfiguration._gameVersion == GameVersion.Demo;
			if (flag)
			{
				TextAsset mapText = UnityEngine.Resources.Load("maps/world/_demo") as TextAsset;
				this.CreateItem(mapText, true);
			}
			UnityEngine.Object[] maps = UnityEngine.Resources.LoadAll("maps/world");
			for (int i = 0; i < maps.Length; i++)
			{
				TextAsset textAsset = maps[i] as TextAsset;
				if (textAsset != null)
				{
					if (!textAsset.name.StartsWith("disabled_"))
					{
						// _demo was already added separately in the demo build, so the filter
						// stops a second copy.
						if (!textAsset.name.StartsWith("_demo"))
						{
							this.CreateItem(textAsset, !flag);
						}
					}
				}
			}
			this._table.LayoutItems();
			GameTypeContent gameTypeContent = content as GameTypeContent;
			// Without GameTypeContent, the ScenarioContent from the previous opening is kept.
			if (gameTypeContent != null)
			{
				this._content = new ScenarioContent
				{
					_type = gameTypeContent._type
				};
			}
			// Selection is enabled just for SelectItem(0) below. Name sorting puts disabled rows
			// last, so in the demo row 0 is the _demo map, and selection is then locked.
			this._table.EnableSelection(true);
			this._nextButton.interactable = false;
			this._table.SortByName();
			this._table.SelectItem(0);
			this._table.EnableSelection(!flag);
		}
		public override void Close()
		{
			this._table.Clear();
			base.Close();
		}
		public void OnMapSelect(Transform selection)
		{
			this._nextButton.interactable = true;
			MapTableItem mapItem = selection.GetComponent<MapTableItem>();
			// "M", "L" and "XL" map to their own keys; any other size text counts as small.
			string size = "$GUI_MAP_SMALL";
			if (mapItem._textSize.text == "M")
			{
				size = "$GUI_MAP_MEDIUM";
			}
			else if (mapItem._textSize.text == "L")
			{
				size = "$GUI_MAP_LARGE";
			}
			else if (mapItem._textSize.text == "XL")
			{
				size = "$GUI_MAP_XLARGE";
			}
			size = Localization.Get(size);
			this._content._name = mapItem._textName.text;
			this._content._size = size;
			this._content._file = mapItem.GetTextFile();
			this._labelName.text = mapItem._textName.text;
			this._labelSize.text = size;
			this._labelPlayers.text = mapItem._textPlayers.text;
		}
		public void OnClickNext()
		{
			this._menu.ChangePage(this._nextPage, this._content);
		}
	}
}

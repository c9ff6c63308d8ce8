/*
 * Lists saved games for one game type. Open scans that type's folder under persistent data and
 * fills row 0 with the autosave and rows 1 to SaveSlotCount with each slot's first matching file,
 * or null when none exists. Update enables Next only while a non-empty row is selected.
 * OnClickNext parses the selected row's text as XML and passes its root to the scene loader.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class LoadGamePage : PageController
	{
		public SavedGamesTable _table;
		public GameObject _itemPrefab;
		public Button _nextButton;
		private GameType _gameType;
		public override void Open(PageContent content)
		{
			base.Open(content);
			GameTypeContent gameTypeContent = content as GameTypeContent;
			// Open expects a GameTypeContent, such as the one ProxyPage builds.
			this._gameType = gameTypeContent._type;
			// Deleting a row (SaveGameTableItem) uses the game type's folder too.
			GameConfiguration._gameType = this._gameType;
			string path = Application.persistentDataPath + "/" + this._gameType;
			UnityHelper.PrepareFolder(path);
			string[] files = Directory.GetFiles(path, "autosave.dat");
			this._table.AddItem(0, (files.Length <= 0) ? null : files[0], false);
			for (int i = 1; i <= SavedGamesTable.SaveSlotCount; i++)
			{
				// Slot i takes files named "slot", then i, then anything, then ".dat"; for
				// example, slot 2 searches "slot2*.dat".
				string searchPattern = "slot" + i + "*.dat";
				string[] slotFiles = Directory.GetFiles(path, searchPattern);
				this._table.AddItem(i, (slotFiles.Length <= 0) ? null : slotFiles[0], true);
			}
			this._nextButton.interactable = false;
			this._table.DeselectItems();
		}
		public void Update()
		{
			Transform selection = this._table.GetSelection();
			LoadGameTableItem loadGameTableItem = (!selection) ? null : selection.GetComponent<LoadGameTableItem>();
			this._nextButton.interactable = (loadGameTableItem && !loadGameTableItem.IsEmpty());
		}
		public void OnClickNext()
		{
			GameConfiguration._gameType = this._gameType;
			Transform selection = this._table.GetSelection();
			LoadGameTableItem item = selection.GetComponent<LoadGameTableItem>();
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, the parser does not fetch external resources referenced by the
			// save text.
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(item.GetTextFile());
			XmlNode documentElement = xmlDocument.DocumentElement;
			base.Close();
			MenuController.LoadScene(documentElement);
		}
	}
}

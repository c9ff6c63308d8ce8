/*
 * Extends the map row into a save-slot row that also shows the turn, the date and the alive
 * players, and that can be emptied or deleted. A row is either loaded, through the inherited
 * LoadFromXml, or empty, through Clear. _isEmpty records which of the two it is, and Select uses
 * it to fade empty rows. The sibling index is the slot number: index 0 is labelled as the
 * autosave, and DeleteItem removes files by that index, so rows must stay in slot order.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class SaveGameTableItem : MapTableItem
{
    private int _alivePlayers;

    private int _players;

    public Text _textDate;

    public Text _textTurn;

    public GameObject _tabRemove;

    protected bool _isEmpty;

    public bool IsEmpty()
    {
        return _isEmpty;
    }

    public virtual void Clear()
    {
        _textName.text = string.Empty;
        _textPlayers.text = string.Empty;
        _textSize.text = string.Empty;
        _textTurn.text = string.Empty;
        if (_tabRemove)
        {
            _tabRemove.SetActive(false);
        }
        _textDate.text = string.Empty;
        int siblingIndex = transform.GetSiblingIndex();
        // Slot 0 gets the empty-autosave text. Any other index is passed into the empty-slot text,
        // so the third row shows index 2.
        _textName.text = ((siblingIndex <= 0) ? Localization.Get("$GUI_EMPTY_AUTOSAVE") : Localization.Get("$GUI_EMPTY_SLOT", new SimpleAnnotationParser("index", siblingIndex.ToString())));
        _isEmpty = true;
        // Select(false) runs after _isEmpty is set, so the row is drawn in its faded empty look.
        Select(false);
    }

    protected override void LoadPlayers(XmlNode playersNode)
    {
        _players = 0;
        _alivePlayers = 0;
        // Counts the players that are not Independents and, of those, the ones whose isAlive
        // attribute reads true. A missing attribute counts as dead. Three players with two alive
        // show "2 / 3".
        for (XmlNode player = playersNode.FirstChild; player != null; player = player.NextSibling)
        {
            if (player.Attributes["name"].Value != "Independents")
            {
                _players++;
                if (XmlHelper.GetAttrBool(player, "isAlive", false))
                {
                    _alivePlayers++;
                }
            }
        }
        _textPlayers.text = _alivePlayers + " / " + _players;
    }

    protected override void LoadFromDocument(XmlDocument xmlDocument)
    {
        // The base call fills the name, players and size first, and the autosave name below then
        // overwrites the map name.
        base.LoadFromDocument(xmlDocument);
        XmlNode documentElement = xmlDocument.DocumentElement;
        _textTurn.text = XmlHelper.GetAttr(documentElement, "round", "N/A");
        _textDate.text = XmlHelper.GetAttr(documentElement, "date", "N/A");
        int siblingIndex = transform.GetSiblingIndex();
        if (siblingIndex == 0)
        {
            _textName.text = "Autosave";
        }
        if (_tabRemove)
        {
            _tabRemove.SetActive(true);
        }
        _isEmpty = false;
        Select(false);
    }

    public override void Select(bool selected)
    {
        SavedGamesTable savedGamesTable = _table as SavedGamesTable;
        Image image = GetComponent<Image>();
        image.sprite = (selected ? savedGamesTable._itemImageSelected : savedGamesTable._itemImage);
        // An empty, unselected row gets a fully transparent background and a dark name. Selecting
        // the row or loading it restores white.
        image.color = ((!_isEmpty || selected) ? Color.white : new Color(1f, 1f, 1f, 0f));
        _textName.color = ((!_isEmpty || selected) ? Color.white : new Color(0.25f, 0.25f, 0.15f));
    }

    public void DisableDelete()
    {
        if (_tabRemove)
        {
            _tabRemove.SetActive(false);
        }
    }

    private void DeleteItem()
    {
        // Save files live under the persistent data folder, in a subfolder named after the game
        // type. The row at sibling index 2 deletes every file matching slot2*.dat there, then
        // clears itself.
        string folder = Application.persistentDataPath + "/" + GameConfiguration._gameType.ToString() + "/";
        string slotName = "slot" + transform.GetSiblingIndex().ToString();
        string[] files = Directory.GetFiles(folder, slotName + "*.dat");
        foreach (string path in files)
        {
            File.Delete(path);
        }
        Clear();
    }

    public void OnRemove()
    {
        Modals.Open(YesNoWindow.Create(Localization.Get("$GUI_DELETE_SAVED_GAME_QUESTION", new SimpleAnnotationParser("name", _textName.text)), delegate
        {
            DeleteItem();
        }, null, string.Empty, true));
    }

    public override int Compare(TableItemController item, TableItemController.Type type)
    {
        SaveGameTableItem thisItem = GetComponent<SaveGameTableItem>();
        SaveGameTableItem otherItem = item.GetComponent<SaveGameTableItem>();
        if (type == TableItemController.Type.TURNS)
        {
            // Turns are compared as numbers, so "9" sorts before "10"; text that is no number,
            // such as "N/A", counts as 0.
            int turn, otherTurn;
            int.TryParse(thisItem._textTurn.text, out turn);
            int.TryParse(otherItem._textTurn.text, out otherTurn);
            int result = turn.CompareTo(otherTurn);
            if (result != 0)
            {
                return result;
            }
        }
        return base.Compare(item, type);
    }
}

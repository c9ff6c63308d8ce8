/*
 * Shows one map as a table row. It parses map XML text into a name label, a player count label and
 * a size label, and orders rows against each other for sorting. LoadFromXml parses the text and
 * hands the document to LoadFromDocument, which calls LoadPlayers. Both are virtual, so a subclass
 * can fill extra labels from the same document. Compare reads back the label texts, so it only
 * gives sensible orders after the rows have been loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class MapTableItem : TableItemController
{
    public Text _textName;

    public Text _textPlayers;

    public Text _textSize;

    public override AudioSound GetSound()
    {
        return AudioSound.Click;
    }

    protected virtual void LoadPlayers(XmlNode playersNode)
    {
        int count = 0;
        // Counts every direct child of the players node except one whose name attribute is
        // Independents, and each child must carry a name attribute. Two regular players plus
        // Independents give a count of 2.
        for (XmlNode player = playersNode.FirstChild; player != null; player = player.NextSibling)
        {
            if (player.Attributes["name"].Value != "Independents")
            {
                count++;
            }
        }
        _textPlayers.text = count.ToString();
    }

    protected virtual void LoadFromDocument(XmlDocument xmlDocument)
    {
        XmlNode documentElement = xmlDocument.DocumentElement;
        _textName.text = UnityHelper.MakeUpperFirstChar(XmlHelper.GetAttr(documentElement, "name", "None"));
        LoadPlayers(xmlDocument.SelectSingleNode(".//players"));
        XmlNode mapNode = xmlDocument.SelectSingleNode(".//map");
        int width = XmlHelper.GetAttrInt(mapNode, "width", 0);
        int height = XmlHelper.GetAttrInt(mapNode, "height", 0);
        WorldMapSize worldMapSize = new WorldMapSize(width, height);
        _textSize.text = worldMapSize.getSize();
    }

    public void LoadFromXml(string mapFile)
    {
        // _file holds the XML text itself, and GetTextFile later returns that text.
        _file = mapFile;
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(mapFile);
        LoadFromDocument(xmlDocument);
    }

    public virtual void Disable()
    {
    }

    public override int Compare(TableItemController item, TableItemController.Type type)
    {
        MapTableItem thisItem = GetComponent<MapTableItem>();
        MapTableItem otherItem = item.GetComponent<MapTableItem>();
        if (type == TableItemController.Type.PLAYERS)
        {
            int result = string.Compare(thisItem._textPlayers.text, otherItem._textPlayers.text);
            if (result != 0)
            {
                return result;
            }
        }
        else if (type == TableItemController.Type.SIZE)
        {
            List<string> sizes = new List<string>
            {
                "S",
                "M",
                "L",
                "XL"
            };
            // A label outside this list gets index -1, so it sorts before S.
            int thisSize = sizes.IndexOf(thisItem._textSize.text);
            int otherSize = sizes.IndexOf(otherItem._textSize.text);
            if (thisSize != otherSize)
            {
                return thisSize - otherSize;
            }
        }
        // Other sort types, and ties on players or size, fall back to comparing the name labels.
        return string.Compare(thisItem._textName.text, otherItem._textName.text);
    }
}

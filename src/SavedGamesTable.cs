/*
 * Fills prebuilt save-slot rows, one per index, either from save files or as empty slots. It also
 * supplies the sprites the rows use for their selected and normal looks.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SavedGamesTable : TableController
{
    public const int SaveSlotCount = 4;

    public Sprite _itemImage;

    public Sprite _itemImageSelected;

    public void Reset()
    {
        // Only forgets the selection and leaves the row visuals as they are.
        _selection = null;
    }

    public void AddItem(int index, string path, bool deletable = true)
    {
        SaveGameTableItem item = _items.GetChild(index).GetComponent<SaveGameTableItem>();
        if (path != null)
        {
            string xmlText = File.ReadAllText(path);
            item.LoadFromXml(xmlText);
            if (!deletable)
            {
                item.DisableDelete();
            }
        }
        else
        {
            item.Clear();
        }
    }
}

using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The in-game menu: saves the game to a slot of the saved-games table, or leaves to the main menu.
/// Row 0 of the table is the autosave, rows 1 to SaveSlotCount are the slots, as on the load page.
/// </summary>
public class GameMenuController : MonoBehaviour
{
    public SavedGamesTable _table;

    private static string GetFolder()
    {
        return Application.persistentDataPath + "/" + GameConfiguration._gameType;
    }

    private static string FindSave(int slot)
    {
        string[] files = Directory.GetFiles(GetFolder(), slot == 0 ? "autosave.dat" : "slot" + slot + "*.dat");
        return files.Length > 0 ? files[0] : null;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Directory.CreateDirectory(GetFolder());
        for (int i = 0; i <= SavedGamesTable.SaveSlotCount; i++)
        {
            _table.AddItem(i, FindSave(i), i > 0);
        }
        _table.DeselectItems();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves over the selected slot; nothing happens without a selection or on the autosave row.
    /// </summary>
    public void OnSave()
    {
        Transform selection = _table.GetSelection();
        int slot = selection ? selection.GetSiblingIndex() : 0;
        if (slot == 0)
        {
            return;
        }
        foreach (string old in Directory.GetFiles(GetFolder(), "slot" + slot + "*.dat"))
        {
            File.Delete(old);
        }
        string path = GetFolder() + "/slot" + slot + ".dat";
        GameController.GetInstance().SaveGame(path);
        _table.AddItem(slot, path);
        Hide();
    }

    public void OnLeave()
    {
        Modals.Open(YesNoWindow.Create(Localization.Get("$GUI_QUIT_GAME_QUESTION"), delegate
        {
            SceneManager.LoadScene("mainMenu");
        }, null));
    }
}

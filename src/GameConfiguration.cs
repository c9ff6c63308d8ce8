using System.Xml;
using UnityEngine;

/// <summary>
/// Settings of the game being set up in the menu and played in the arena. They are static, so they
/// outlive the scene change. The player profile is kept in PlayerPrefs.
/// </summary>
public static class GameConfiguration
{
    public static GameType _gameType;
    public static bool _simultaneousTurns;
    public static GameDifficulty _difficulty = GameDifficulty.Normal;
    // The scenario the menu hands to the arena scene.
    public static XmlNode _mapNode;

    // The tutorial is played alone too.
    public static bool IsSinglePlayer()
    {
        return _gameType == GameType.Singleplayer || _gameType == GameType.Tutorial;
    }

    public static bool IsMultiPlayer()
    {
        return _gameType == GameType.LocalMultiplayer || _gameType == GameType.OnlineMultiplayer;
    }

    /// <summary>
    /// "" when no profile was made yet.
    /// </summary>
    public static string GetPlayerName()
    {
        return PlayerPrefs.GetString("playerName", "");
    }

    public static void SetPlayerProfile(string playerName)
    {
        PlayerPrefs.SetString("playerName", playerName);
        PlayerPrefs.SetInt("language", (int)Localization.GetLanguage());
        PlayerPrefs.Save();
    }

    public static Language GetLanguage()
    {
        return (Language)PlayerPrefs.GetInt("language", (int)Language.EN);
    }
}

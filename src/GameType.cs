/// <summary>
/// Lists five game modes, from Singleplayer (0) through Editor (4).
/// </summary>
public enum GameType
{
	Singleplayer,
	LocalMultiplayer,
	OnlineMultiplayer,
	Tutorial,
	Editor
}

/// <summary>
/// Five difficulty levels, ordered from VeryEasy (0) up to VeryHard (4).
/// </summary>
public enum GameDifficulty
{
	VeryEasy,
	Easy,
	Normal,
	Hard,
	VeryHard
}

/// <summary>
/// Two game versions, Demo (0) and Full (1), with Demo as the default value.
/// </summary>
public enum GameVersion
{
	Demo,
	Full
}

/// <summary>
/// Two resource kinds, GOLD (0) and MANA (1), with GOLD as the default value.
/// </summary>
public enum ResourceType
{
	GOLD,
	MANA
}

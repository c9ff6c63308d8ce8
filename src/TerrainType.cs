/// <summary>
/// NONE is -1, the terrains run from 0 to 4, and TERRAINS_COUNT equals 5, the number of terrains.
/// </summary>
public enum TerrainType
{
	NONE = -1,
	WATER,
	SAND,
	GRASS,
	MARSCH,
	SNOW,
	
	TERRAINS_COUNT
}

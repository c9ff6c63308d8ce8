/*
 * Three map editor modes, TERRAIN, PLAYERS and RESOURCES, with values 0 to 2.
 */
namespace MapEditor
{
	public enum EditorType
	{
		TERRAIN,
		PLAYERS,
		RESOURCES
	}
}

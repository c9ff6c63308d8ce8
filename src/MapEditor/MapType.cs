/*
 * Two map kinds in the MapEditor namespace: WORLD (0) and BATTLE (1).
 */
namespace MapEditor
{
    public enum MapType
    {
        WORLD,
        BATTLE
    }
}

using UnityEngine;

/// <summary>
/// Fixed values of the game rules and looks.
/// </summary>
public static class Config
{
    public static class Colors
    {
        public static readonly Color Green = new Color(0.3f, 0.8f, 0.3f);
        public static readonly Color Red = new Color(0.9f, 0.25f, 0.2f);
        public static readonly Color Ivory = new Color(1f, 1f, 0.94f);
    }

    /// <summary>
    /// Total experience a hero needs to reach the level: 0 for level 1, then 100, 250, 450 and 700.
    /// </summary>
    public static int ExperienceForLevel(int level)
    {
        return 25 * (level - 1) * (level + 2);
    }
}

/*
 * Maps a colour index, cast to a FlagColor.Enum value, to a fixed RGB colour; Count matches the
 * five enum members.
 */
using UnityEngine;


public class FlagColor
{
    public const int Count = 5;

    public enum Enum
    {

        RED,
        GREEN,
        BLUE,
        PURPLE,
        YELLOW
    }

    public static Color GetColor(int index)
    {
        Enum e = (Enum)index;
        if (e == Enum.RED)
            return new Color(210.0f / 255.0f, 0, 0);
        else if (e == Enum.GREEN)
            return new Color(80.0f / 255.0f, 180.0f / 255.0f, 0);
        else if (e == Enum.BLUE)
            return new Color(50 / 255.0f, 75 / 255.0f, 200 / 255.0f);
        else if (e == Enum.PURPLE)
            return new Color(90 / 255.0f, 5 / 255.0f, 90 / 255.0f);
        else if (e == Enum.YELLOW)
            return new Color(225 / 255.0f, 220 / 255.0f, 0.0f);

        // Any index outside 0 to 4 falls through to light gray.
        return new Color(0.8f, 0.8f, 0.8f);
    }
}

/*
 * Clamps a comparable value into the range min to max, checking max before min.
 */
using System;

public static class MathHelper
{
    public static T Clamp<T>(T value, T min, T max)
        where T : IComparable<T>
    {
        if (value.CompareTo(max) > 0)
            return max;

        if (value.CompareTo(min) < 0)
            return min;

        return value;
    }
}

/// <summary>
/// True when every bit set in flag is also set in group.
/// </summary>
public static class SelectionFlagMethods
{
    public static bool Contains(this SelectionFlag group, SelectionFlag flag)
    {
        return (group & flag) == flag;
    }
}

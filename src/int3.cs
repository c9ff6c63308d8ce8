/// <summary>
/// Three integers: cube coordinates of a hex (x + y + z = 0).
/// </summary>
public struct int3
{
    public int x, y, z;

    public int3(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static int3 operator +(int3 a, int3 b) { return new int3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static int3 operator -(int3 a, int3 b) { return new int3(a.x - b.x, a.y - b.y, a.z - b.z); }
}

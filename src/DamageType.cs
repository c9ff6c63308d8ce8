/// <summary>
/// Uses distinct single-bit values 1, 2 and 4, so bitwise combinations stay distinguishable.
/// </summary>
public enum DamageType
{
    Meele = 1,
    Ranged = 2,
    Magic = 4
}

/// A spell cast on a town; the town keeps it (TownController.AddBuff).
public class BuffCityAbility : MagicAbility
{
}

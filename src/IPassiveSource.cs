/// <summary>
/// Lets an object report its passive ability priority through a single getter.
/// </summary>
public interface IPassiveSource
{
	PassiveAbility.Priority GetPriority();
}

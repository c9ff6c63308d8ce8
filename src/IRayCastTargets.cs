/// <summary>
/// Lets an object switch its raycast targeting on or off with a bool.
/// </summary>
public interface IRayCastTargets
{
    void SetRaycastTargets(bool value);
}

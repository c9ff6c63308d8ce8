/// <summary>
/// Lists the eight result codes an ability operation can return.
/// </summary>
public enum AbilityReturn
{
    Failed,
    Success,
    CanDeselect,
    MustWait,
    IsActive,
    IsCompleted,
    CanSelectAndFollow,
    Finished
}

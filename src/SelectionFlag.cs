/// <summary>
/// Bit flags for selection targets; the composite members OR single bits together, and Any (127)
/// sets all seven single bits, from 1 through 64.
/// </summary>
[System.Flags]
public enum SelectionFlag
{
    None = 0,
    EmptyField = 1,
    PlayerUnit = 2,
    PlayerOrEmpty = EmptyField | PlayerUnit,
    EnemyUnit = 4,
    EnemyOrEmpty = EmptyField | EnemyUnit,
    AliveUnit = PlayerUnit | EnemyUnit,
    AliveOrEmpty = EmptyField | PlayerUnit | EnemyUnit,
    Fortification = 8,

    DeadUnit = 16,
    UnitOrEmpty = 0,
    SelectedUnit = 32,
    Town = 64,
    Any = 127
}

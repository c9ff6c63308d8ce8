/// <summary>
/// How an interval effect's progress runs over its time: LINEAR from 0 to 1, SWING from 0 up to 1
/// in the middle and back to 0.
/// </summary>
public enum ProgressType
{
    LINEAR,
    SWING
}

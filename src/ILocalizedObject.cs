/// <summary>
/// A callback contract invoked when the localization changes, taking no arguments.
/// </summary>
public interface ILocalizedObject
{
    void OnLocalizationChange();
}

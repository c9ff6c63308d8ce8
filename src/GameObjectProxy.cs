/// <summary>
/// Stands on an extra field of a multi-hex object; the field reads it as its master.
/// </summary>
public class GameObjectProxy : GameObjectController
{
	public GameObjectController _master;

	public override void SetVisibility (PlayerController player, bool visible, bool update)
	{
		_master.SetVisibility (player, visible, update);
	}
}

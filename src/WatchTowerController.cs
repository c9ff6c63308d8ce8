/// <summary>
/// WatchTowerController is an owned place with its flag raised by 0.8. It returns 6 for both
/// visible distance and domain distance, and uses the watch tower sound.
/// </summary>
public class WatchTowerController : OwnedPlaceController
{
  public WatchTowerController()
  {
  }

  protected override AudioSound GetSound()
  {
    return AudioSound.PlaceWatchTower;
  }

  public override float AdditionalFlagHeight()
  {
    return 0.8f;
  }

  public override int GetVisibleDistance()
  {
    return 6;
  }

  public override int GetDomainDistance()
  {
    return 6;
  }
}

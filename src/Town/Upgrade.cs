/*
 * Upgrade is a town construction whose completion raises the town-upgrade event.
 */
namespace Town
{
  public class Upgrade : Construction
  {
    private Upgrade()
    {      
    }

    public override void Construct(TownController town)
    {
      EventController.OnTownUpgrade(town, this);
    }
  }
}

/*
 * Migration is a construction whose completion raises the town-migrate event. If the owner's hero
 * has the FastMigration passive, it takes one turn; otherwise it uses the base duration.
 */
namespace Town
{
  public class Migration : Construction
  {
    private Migration()
    {     
    }

    public override void Construct(TownController town)
    {
      EventController.OnTownMigrate(town, this);
    }

    public override int GetDuration(TownController town)
    {
      PlayerController owner = town.GetOwner();
      HeroStats hero = owner.GetHero();
      if (hero != null && hero.HasPassive<FastMigration>())
      {
        return 1;
      }
      return base.GetDuration(town);
    }
  }
}

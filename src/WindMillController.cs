/// <summary>
/// WindMillController is an owned place that reports a gold income increment of 0.15 for towns.
/// When its owner changes, it posts the resulting change in the player's city gold income as news.
/// </summary>
public class WindMillController : OwnedPlaceController
{
  private float _goldIncomeMultiplier = 0.15f;

  public WindMillController()
  {
  }

  protected override AudioSound GetSound()
  {
    return AudioSound.PlaceWindmill;
  }

  public override float TownIncomeIncrement(ResourceType type)
  {
    if (type == ResourceType.GOLD)
    {
      return _goldIncomeMultiplier;
    }
    else
    {
      return base.TownIncomeIncrement(type);
    }
  }

  public override void SetOwner(PlayerController player)
  {
    // City gold income is sampled before and after the ownership change, so the news reports only
    // the difference this windmill makes.
    int oldIncome = player.IncomeCities(ResourceType.GOLD);
    base.SetOwner(player);
    int newIncome = player.IncomeCities(ResourceType.GOLD);
    player.AddIncomeNews(ResourceType.GOLD, newIncome - oldIncome, true);
  }
}

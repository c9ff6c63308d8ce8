/// <summary>
/// UsablePlaceController is a place that can be used once per round by any army. The first visit
/// runs OnVisitEffect and marks the place as used. Later visits only post news until NewRound
/// clears the flag.
/// </summary>
class UsablePlaceController : VisitablePlaceController 
{
  private bool _usedThisTurn;
  protected PlaceInfo _info;

  public UsablePlaceController()
  {
  }

  public void Awake()
  {
    // The PlaceInfo is cached so that news messages can name the place.
    _info = GetComponent<PlaceInfo>();
  }

  public override bool OnVisit(OwnedObjectController visitor) 
  {
    ArmyController army = visitor as ArmyController;
    if (army)
    {
      if (!_usedThisTurn)
      {
        OnVisitEffect(army);
        _usedThisTurn = true;
        return true;
      }
      else
      {
        // The visitor's owner is told that the place is already used this round.
        army.GetOwner().AddNews(Localization.Get("$NEWS_PLACE_USED", _info), army.GetOwner());
      }
    }
    return false;
  }

  public override void NewRound() 
  {
    base.NewRound();
    _usedThisTurn = false;
  }

  protected virtual void OnVisitEffect(ArmyController visitor)
  {    
  }
}

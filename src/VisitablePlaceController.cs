/// <summary>
/// VisitablePlaceController is a place that reacts to owned objects moving onto it. It plays the
/// place sound for human owners and forwards the visit to OnVisit, which refuses by default.
/// </summary>
public class VisitablePlaceController : PlaceController 
{
  public VisitablePlaceController()
  {
  }

  public virtual bool OnVisit(OwnedObjectController visitor)
  {
    return false;
  }

  public override bool OnMovedOn(GameObjectController visitor)
  {
    OwnedObjectController user = visitor.GetComponent<OwnedObjectController>();
    // Visitors without an owner component or an owner are ignored and return false.
    if (user && user.GetOwner())
    {
      if(user.GetOwner().IsHuman())
      {
        AudioManager.Play(GetSound());
      }

      return OnVisit(user);
    }
    return false;
  }

  public virtual void NewRound()
  {
  }
}

/*
 * WellController is a usable place that restores the visiting army's movement once per round. It
 * also posts news and plays a shield effect on the army.
 */
using UnityEngine;

class WellController : UsablePlaceController
{
  public WellController()
  {
  }

  protected override AudioSound GetSound()
  {
    return AudioSound.PlaceWell;
  }

  protected override void OnVisitEffect(ArmyController visitor)
  {
    PlayerController owner = visitor.GetOwner();
    owner.AddNews(Localization.Get("$NEWS_PLACE_RESTORE_MOVEMENT", _info), owner);
    CreateEffect(visitor.transform, "shield", 3.0f);
    visitor.RefreshMoves();
  }
}

/*
 * Acts as a healing place. Its visit effect posts a heal news line to the visitor's owner, plays a
 * three-second "heal" effect on the army, and restores its units' lives through RefreshLives.
 */
using UnityEngine;

internal class ChapelController : UsablePlaceController
{
	override protected AudioSound GetSound ()
	{
		return AudioSound.PlaceChapel;
	}
	
	override protected void OnVisitEffect (ArmyController visitor)
	{
        PlayerController player = visitor.GetOwner();
		player.AddNews (Localization.Get ("$NEWS_PLACE_HEAL_UNITS", _info), player);
		CreateEffect (visitor.transform, "heal", 3);
		visitor.RefreshLives ();
	}
}

/*
 * A base for map objects with an owner. SetOwner stores the new owner, creates the flag on first
 * use and passes the owner to it. On a world-map hex it also updates domain and visibility for the
 * new owner, then raises the ownership-changed event with the old and new owner. Static objects
 * change hands when an owned visitor of another player moves onto them.
 */
using UnityEngine;

public class OwnedObjectController : GameObjectController
{
	private FlagController _flag;
	private Animator _flagAnimator;
	private PlayerController _owner;

	public virtual int GetVisibleDistance ()
	{
		return 4;
	}

	public virtual float AdditionalFlagHeight ()
	{
		return 0;
	}

	virtual protected bool NeedFlag ()
	{
		return true;
	}

	public override bool OnMovedOn (GameObjectController visitor)
	{
		// Only static objects can be captured by moving onto them.
		if (!IsStaticObject ())
			return false;
		OwnedObjectController second = visitor ? visitor.GetComponent<OwnedObjectController> () : null;
		if (second && second.GetOwner() && second.GetOwner () != GetOwner ())
			SetOwner (second.GetOwner ());
		return false;
	}

	virtual public int GetDomainDistance ()
	{
		// This is the default passed to SetDomain in SetOwner, and subclasses can override it.
		return -1;
	}

	public virtual void SetOwner (PlayerController player)
	{
		// Setting the same owner again does nothing and raises no event.
		if (player == _owner)
			return;
		PlayerController old = _owner;
		_owner = player;
		// For objects without a flag, only the owner is stored. Domain, visibility and the event
		// are skipped.
		if (!NeedFlag ())
			return;
		if (!_flag)
			_flag = FlagController.Create (this);

		if (!_flagAnimator)
			_flagAnimator = _flag.GetComponent<Animator> ();

		_flag.SetOwner (_owner);

		// Hexes that are not world-map hexes, or objects with no hex, skip the domain and
		// visibility updates.
		WorldHexagonController whc = Hex ? Hex.GetComponent<WorldHexagonController> () : null;
		WorldMapController map = whc ? whc.GetWorldMap () : null;
		if (map)
		{
			map.SetDomain (_owner, whc, GetDomainDistance());
			map.SetVisibility (_owner, whc, GetVisibleDistance(), true);
		}

		EventController.OnOwnerShipChanged (this, old, _owner);
	}

	public PlayerController GetOwner ()
	{
		return _owner;
	}

	public void AnimateFlag ()
	{
		// Does nothing until SetOwner has created a flag.
		if (_flagAnimator)
			_flagAnimator.SetTrigger ("Action");
	}
}

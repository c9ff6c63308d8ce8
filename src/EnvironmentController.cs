/*
 * A scenery object whose inspector flags decide three things: whether it blocks movement on its
 * own hex, whether it blocks ranged attacks, and whether it keeps the position given by hex
 * alignment. SetField registers only obstacles on the hex through the base class. It restores the
 * object's own local offset when alignment is off, then snaps the height to the hex.
 */
using UnityEngine;

public class EnvironmentController : GameObjectController
{
	public bool _isObstacle;
	public bool _blocksRanged;
	public bool _hexAlignRotation;
	public bool _hexAlignPosition;

	public bool IsObstacle ()
	{
		return _isObstacle;
	}

	public bool BlocksRangedAttacks ()
	{
		return _blocksRanged;
	}

	public bool NeedHexAlignRotation ()
	{
		return _hexAlignRotation;
	}

	public bool NeedHexAlignPosition ()
	{
		return _hexAlignPosition;
	}

	override public bool Blocks (HexagonController hex)
	{
		// Only the object's own hex uses _isObstacle. Any other hex is answered by the base class.
		return hex == _hex ? _isObstacle : base.Blocks (hex);
	}

	override public bool BlocksRanged (HexagonController hex)
	{
		// Unlike Blocks, this gives the same answer for any hex.
		return _blocksRanged;
	}

	override public bool SetField (GameObject hexagon, bool ignoreMovingOn = false)
	{
		// The position is saved so it can be restored if base.SetField moves the object and
		// alignment is not wanted.
		Vector3 local = transform.localPosition;
		if (IsObstacle())
			base.SetField (hexagon, ignoreMovingOn);

		if (!NeedHexAlignPosition ())
			transform.localPosition = local;

		HexagonController hexController = hexagon ? hexagon.GetComponent<HexagonController> () : null;
		// Both aligned and non-aligned objects take the hex's height, keeping their x and z.
		if (hexController)
			transform.localPosition = new Vector3 (transform.localPosition.x,
				hexController.GetPosition ().y,
				transform.localPosition.z);
		// Returns false whatever base.SetField returned.
		return false;
	}
}

/*
 * Reports a constant altitude of 0.3 for bridge places.
 */
using UnityEngine;

public class BridgeController : PlaceController
{
	override public float GetAltitude ()
	{
		return 0.3f;
	}
}

/*
 * Holds world view state: camera position, selected army and night flag; Reset returns each to
 * default.
 */
using UnityEngine;

public class WorldState {
	public Vector3 _cameraPosition;
	public MovingUnitController _selectedArmy;
	public bool _isNight;
	
	public WorldState() {
		
	}
	// ---------------------------------------------------------------------------
	public void Reset() {
		_cameraPosition = Vector3.zero;
		_selectedArmy = null;
		_isNight = false;
	}
}

/*
 * Draws a progress ring under an army. Create instantiates the cursor prefab as a child of the
 * army, runs the base Initialize so the bar material exists, tints that material, and links the
 * army. From then on, Update writes the army's remaining share of moves into the material every
 * frame. UpdateSectors rebuilds divider marks whenever the army's maximum move count changes.
 */
using UnityEngine;

public class ArmyCursor : ProgressBarCursor
{
	private ArmyController _army;
	private Transform _sectors;
	public Color _fillColor;

	public static ArmyCursor Create (ArmyController army)
	{
		GameObject obj = UnityHelper.CreatePrefab ("worldMap/armies/armyCursorPrefab", army.transform);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;

		ArmyCursor result = obj.GetComponent<ArmyCursor>();
		// Initialize fetches _material from the "bar" child, so it has to run before SetColor
		// below.
		result.Initialize();
		result._material.SetColor ("_fillColor", result._fillColor);
		result._army = army;
		return result;
	}

	private void UpdateSectors ()
	{
		int maxMoves = _army.GetMaxMoves () - 1;
		if (_sectors.childCount != maxMoves)
		{
			foreach (Transform t in _sectors)
				Destroy (t.gameObject);

			// The 220 degree arc is split into maxMoves + 1 parts with one divider between each
			// pair. For a maximum of 5 moves there are 4 dividers, each 44 degrees apart, at -16,
			// 28, 72 and 116.
			float angle = 220f / (maxMoves + 1);
			for (int i = 0; i < maxMoves; ++i)
			{
				GameObject sector = UnityHelper.CreatePrefab ("worldMap/cursorSectorPrefab", _sectors);
				sector.transform.localPosition = Vector3.zero;
				sector.transform.localRotation = Quaternion.Euler (0, (i + 1) * angle - 60, 0);
			}
		}
	}

	private void Update () 
	{
		// The Unity bool conversion is false before Create assigns the army and after the army
		// object is destroyed.
		if (!_army)
			return;

		// For example, 3 moves left out of 5 gives 0.6. An army with nothing active shows an empty
		// bar.
		float value = _army.SomeActive () ? (float)_army.Moves / _army.GetMaxMoves() : 0;
		_material.SetFloat ("_progress", value);
	}
}

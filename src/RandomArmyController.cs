/*
 * A placeholder army that wraps a real ArmyController child. Decompose sets the child's model,
 * fills it with random units for _level, detaches it, hands it out and immediately destroys the
 * placeholder.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomArmyController : ArmyController
{
	public int    _level;
	public ArmyController _army;

	public void Decompose (out GameObject army)
	{
		ModelObjectController model = _army.GetComponent<ModelObjectController>();
		model.SetModel(_army.transform.Find("model").gameObject);
		_army.SetUnits (GetRandomUnits ());
		// The child is detached first so that DestroyImmediate on this object does not destroy it
		// too.
		_army.transform.SetParent(null);
		army = _army.gameObject;
		_army = null;
		DestroyImmediate(this.gameObject);
	}

	private List<UnitStats> GetRandomUnits()
	{
		// Builds six slots, where null marks an empty slot. Level 1 fills slots 1 to 3 with
		// "randomLevel1". Levels 2 and 3 fill slots 1 to 4 with stronger mixes. Any other level
		// gives an empty list.
		List<UnitStats> result = new List<UnitStats>();
		if (_level == 1)
		{
			result.Add (null);
			result.Add (UnitStats.Create("random", "randomLevel1", 1));
			result.Add (UnitStats.Create("random", "randomLevel1", 1));
			result.Add (UnitStats.Create("random", "randomLevel1", 1));
			result.Add (null);
			result.Add (null);
		}
		else if (_level == 2)
		{
			result.Add (null);
			result.Add (UnitStats.Create("random", "randomLevel1", 1));
			result.Add (UnitStats.Create("random", "randomLevel2", 1));
			result.Add (UnitStats.Create("random", "randomLevel2", 1));
			result.Add (UnitStats.Create("random", "randomLevel1", 1));
			result.Add (null);
		}
		else if (_level == 3)
		{
			result.Add (null);
			result.Add (UnitStats.Create("random", "randomLevel2", 1));
			result.Add (UnitStats.Create("random", "randomLevel3", 1));
			result.Add (UnitStats.Create("random", "random", 1));
			result.Add (UnitStats.Create("random", "randomLevel1", 1));
			result.Add (null);
		}
		return result;
	}
}

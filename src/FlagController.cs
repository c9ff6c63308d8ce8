/*
 * A flag prefab shown on an owned object. Create places it at the centre of the parent's box
 * collider, at the collider's lowest y plus the parent's AdditionalFlagHeight, and gives it its
 * own material. Armies show a one- or two-digit unit count, which Update rebuilds when the count
 * changes. Other objects show their owner's faction icon. SetOwner swaps the flag texture and
 * plays the "Action" animation.
 */
using UnityEngine;

public class FlagController : MonoBehaviour
{
	public GameObject _flag;
	public SpriteRenderer _faction;
	public SpriteRenderer _number;
	public SpriteRenderer _number2;
	private Animator _animator;
	private Material _flagMaterial;
	private ArmyController _army;
	private int _lastUnitCount;

	public static FlagController Create (OwnedObjectController parent)
	{
		BoxCollider box = parent.GetComponentInChildren<BoxCollider> ();
		GameObject obj = UnityHelper.CreatePrefab("worldMap/flagPrefab", parent.transform);
		obj.transform.localScale = new Vector3(1, 1, 1);
		// Without a box collider the flag sits at the parent's origin, raised only by
		// AdditionalFlagHeight.
		obj.transform.localPosition = new Vector3 (box ? box.center.x : 0,
			(box ? box.bounds.min.y : 0) + parent.AdditionalFlagHeight(),
			box ? box.center.z : 0);

		FlagController result = obj.GetComponent<FlagController>();
		result._animator = result.GetComponent<Animator> ();
		MeshRenderer mr = result._flag.GetComponent<MeshRenderer>();
		// The flag gets a material of its own, so the texture set in SetOwner changes only this
		// flag.
		result._flagMaterial = new Material(mr.material);
		mr.material = result._flagMaterial;
		result._army = parent.GetComponent<ArmyController> ();
		if (result._army)
			result.UpdateArmyFlag ();
		else
			result.UpdateFactionFlag (parent.GetOwner ());
		return result;
	}

	private void UpdateFactionFlag (PlayerController owner)
	{
		_number.gameObject.SetActive (false);
		_number2.gameObject.SetActive (false);
		_faction.gameObject.SetActive (true);
		// The icon is loaded by the faction's name from icons/factions.
		_faction.sprite = Resources.Load ("icons/factions/" + owner.GetFaction ().GetName (), typeof(Sprite)) as Sprite;
	}

	private void UpdateArmyFlag ()
	{
		_faction.gameObject.SetActive (false);
		_number.gameObject.SetActive (true);

		_lastUnitCount = _army.GetRealUnitsCount ();
		// For example, 27 units give tens 2 and ones 7: the ones digit shifts 0.08 right and
		// _number2 shows 2. With 7 units, tens is 0, so the digit stays centred and _number2 is
		// hidden.
		int tens = _lastUnitCount / 10;
		int ones = _lastUnitCount - tens * 10;
		_number.transform.localPosition = tens == 0 ? Vector3.zero : new Vector3 (0.08f, 0, 0);
		_number.sprite = UnityHelper.LoadSprite ("icons/numbers/" + ones);
		_number2.gameObject.SetActive (tens > 0);
		_number2.sprite = UnityHelper.LoadSprite ("icons/numbers/" + tens);
	}

	public void SetOwner (PlayerController owner)
	{
		_flagMaterial.SetTexture ("_MainTex", owner.GetFlagTexture ());
		// Only non-army flags change their icon. Army flags keep showing the unit count.
		if (!_army)
			UpdateFactionFlag (owner);
		_animator.SetTrigger ("Action");
	}

	public void Update ()
	{
		if (!_army)
			return;
		// The count is polled every frame, but the sprites are rebuilt only when it differs from
		// the last one shown.
		if (_lastUnitCount != _army.GetRealUnitsCount ())
			UpdateArmyFlag ();
	}
}

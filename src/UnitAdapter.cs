using UnityEngine;

/// <summary>
/// Sits on the model child and routes animation events to the parent unit's controller.
/// </summary>
public class UnitAdapter : MonoBehaviour
{
	/// A part of the body.
	[System.Serializable]
	public struct BodyPart
	{
		public string _name;
		public Transform _transform;
	};

	/// A list of the body parts.
	public BodyPart[] _parts;

	// <summary>
	// Gets a body part of the unit.
	// </summary>
	public Transform GetBodyPart (string partName)
	{
		foreach (var part in _parts) {
			if (part._name == partName) {
				return part._transform;
			}
		}
		// Returns null when no part has that name; callers must check.
		return null;
	}

	// <summary>
	// Creates an effect.
	// </summary>
	private void CreateEffect (BattleUnitController unit, string effectName, Transform bodyPart)
	{
		FX.Effect effect = FX.Effect.Create (unit, effectName);
		// Resets the local transform so the effect matches the bone's position, rotation and
		// scale.
		effect.transform.SetParent (bodyPart);
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;
		// Starts the effect's cleanup right after it is placed.
		effect.Destroy ();
	}

	// <summary>
	// Called when an animation event is raised.
	// </summary>
	public void OnEvent (string eventName)
	{
		var parent = transform.parent;
		// Models without a unit controller on the parent ignore the event.
		BattleUnitController unit = parent.GetComponent<BattleUnitController> ();
		if (unit == null)
			return;
		// All three events finish the attack the same way; other event names are ignored.
		if (eventName == "AttackLanded") {
			unit.OnAttackCallback ();
		} else if (eventName == "ShotProjectile") {
			unit.OnAttackCallback ();
		} else if (eventName == "Ability") {
			unit.OnAttackCallback ();
		}
	}

	// <summary>
	// Called when an animation wants to play a sound.
	// </summary>
	public void OnPlaySound (string soundName)
	{
		var parent = transform.parent;
		BattleUnitController unit = parent.GetComponent<BattleUnitController> ();
		if (unit == null)
			return;
		
		// Unknown names map to AudioSound.None.
		AudioSound sound = soundName.ToEnum (true, AudioSound.None);
		AudioManager.Play (sound, gameObject);
	}

	// <summary>
	// Called when an animation wants to create an effect.
	// </summary>
	public void OnCreateEffect (string effectName)
	{
		var parent = transform.parent;
		BattleUnitController unit = parent.GetComponent<BattleUnitController> ();
		if (unit == null)
			return;
		
		// Only "Slash" creates an effect, and only if the model defines that body part.
		if (effectName == "Slash") {
			var bodyPart = GetBodyPart ("Slash");
			if (bodyPart) {
				CreateEffect (unit, "slash", bodyPart);
			}
		}
	}
};

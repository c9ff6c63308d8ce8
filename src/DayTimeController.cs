/*
 * Holds one static instance, set in Awake, whose Animator drives the day and night states.
 * SetNight, SetDay and IsNight all go through that instance, so they need a DayTimeController to
 * have awakened first. SetNight also adds a night post effect to the camera, which SetDay
 * destroys.
 */
using UnityEngine;

public class DayTimeController : MonoBehaviour
{
	private Animator _animator;
	private static PostFX.Effect _postFx;
	private static DayTimeController _instance;

	private static DayTimeController GetInstance ()
	{
		return _instance;
	}

	private static void SetInstance (DayTimeController instance)
	{
		_instance = instance;
	}

	public void Awake ()
	{
		_animator = GetComponent<Animator>();
		SetInstance (this);
	}

	public static void SetNight ()
	{
		// Clearing the opposite trigger first stops a pending "Day" request from firing after
		// "Night".
		GetInstance()._animator.ResetTrigger ("Day");
		GetInstance()._animator.SetTrigger ("Night");
		// Only the most recently added effect is kept in _postFx, and that is the one SetDay
		// destroys.
		_postFx = CameraController.GetCamera ().AddEffect<PostFX.NightEffect>();
	}

	public static void SetDay ()
	{
		GetInstance()._animator.ResetTrigger ("Night");
		GetInstance()._animator.SetTrigger ("Day");
		if (_postFx)
			_postFx.Destroy ();
	}

	public static bool IsNight ()
	{
		AnimatorStateInfo state = GetInstance()._animator.GetCurrentAnimatorStateInfo(0);
		// Both the "Night" state and the "SetNight" state count as night.
		return state.IsName ("Night") || state.IsName ("SetNight");
	}
}

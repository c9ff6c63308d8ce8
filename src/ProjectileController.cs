/*
 * Flies a projectile prefab from its spawn point to a target and then hits it. Create spawns the
 * prefab, stores the props and the hit callback, and calls SetTarget, which fixes the start point,
 * the end point and the flight time. Update then moves the projectile along that line each frame,
 * optionally lifted into an arc, and calls OnHit once the time is up. OnHit runs the callback and
 * effects, then either leaves the projectile on the target's nearest bone or removes it through
 * the virtual Destroy.
 */
using UnityEngine;

/// A projectile data instance.
public class ProjectileController : MonoBehaviour
{
	private ProjectileProps _props;
	public float _speed = 10.0f;
	private Transform _target;
	private TargetController _targetUnit;
	private Vector3 _from, _to;
	private float _startTime;
	private float _interval;
	public bool _balisticCurve;
	public float _ballisticRaise = 0.1f;
	public GameObject _explosion;
	public bool _destroyOnHit = true;
	public TrailRenderer _trail;
	private UnityEngine.Events.UnityAction _onHitAction;

	/// Creates a projectile object from the specified prefab.
	public static ProjectileController Create (ProjectileProps props, Vector3 startPosition, Transform target, UnityEngine.Events.UnityAction onHitAction = null)
	{
		var go = UnityHelper.CreatePrefab ("units/projectiles/" + props.GetName () + "/" + props.GetName () + "Prefab");
		// The position must be set before SetTarget, because SetTarget reads transform.position as
		// the start point.
		go.transform.localPosition = startPosition;
		var proj = go.GetComponent<ProjectileController> ();
		proj._props = props;
		proj._onHitAction = onHitAction;
		proj.SetTarget (target);
		if (proj._trail) {
			UnityHelper.ClearTrailRenderer (proj._trail);
		}
		return proj;
	}

	/// Sets a target for projectile.
	public void SetTarget (Transform target)
	{
		_target = target;
		_from = transform.position;
		_to = _target.transform.position;
		float distance = (_to - _from).magnitude;
		// Flight time comes from the distance to the target's transform, measured before _to may
		// move to the collider centre: 5 units at speed 10 gives 0.5 seconds.
		_interval = distance / _speed;
		_startTime = Time.time;

		_targetUnit = _target.GetComponent<TargetController> ();
		var targetCollider = _targetUnit != null ? _targetUnit.GetCollider () : null;
		if (targetCollider) {
			_to = targetCollider.bounds.center;
		}
		TurnToDirection (_to - _from);
	}

	/// Adjusts a direction of projectile.
	public void TurnToDirection (Vector3 direction)
	{
		direction = Vector3.Normalize (new Vector3 (direction.x, 0.0f, direction.z));
		transform.localRotation = Quaternion.LookRotation (-direction, Vector3.up);
	}

	/// Destroys itself after finished to fly.
	protected virtual void Destroy ()
	{
		Object.Destroy (this.gameObject);
	}

	/// Called when a projectile hit the target.
	protected virtual void OnHit ()
	{
		AudioManager.Play (_props.GetSoundOnHit ());
		if (_onHitAction != null) {
			_onHitAction.Invoke ();
		}
		if (_trail) {
			Destroy (_trail, 0.5f);
		}
		if (_explosion) {
			var go = UnityHelper.CreatePrefab (_explosion, _target.transform);
			go.transform.localPosition = new Vector3 (0.0f, 0.1f, 0.0f);
			Destroy (go, 3.0f);
		}
		// A bone is looked up only when the projectile is kept on hit and the target has a
		// TargetController. In that case only this component is removed, so the object stays
		// parented to the bone.
		var nearestBone = _destroyOnHit || _targetUnit == null ? null : _targetUnit.FindNearestBone (_to);
		if (nearestBone) {
			transform.SetParent (nearestBone);
			Destroy (this);
		} else {
			Destroy ();
		}
	}

	/// Updates a projectile.
	private void Update ()
	{
		float t = Mathf.Clamp01 ((Time.time - _startTime) / _interval);
		if (t < 1.0f) {
			Vector3 prevPos = transform.position;
			// Not from hex to hex but from point to point.
			transform.position = Vector3.Lerp (_from, _to, t);
			if (_balisticCurve) {
				float dist = (_from - _to).magnitude;
				// The lift follows a half sine, which is zero at both ends and highest at t = 0.5:
				// a distance of 5 with a raise of 0.1 peaks 0.5 units up.
				float raiseUp = Mathf.Sin (t * Mathf.PI) * dist * _ballisticRaise;
				transform.position += Vector3.up * raiseUp;
				var direction = prevPos - transform.position;
				transform.rotation = Quaternion.FromToRotation (Vector3.forward, direction.normalized);
			}
		} else {
			OnHit ();
		}
	}
};

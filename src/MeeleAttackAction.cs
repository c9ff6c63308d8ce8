/*
 * Plays one melee strike between two units. StartAction turns them toward each other, triggers the
 * attacker's animation and spawns the optional strike effect. Damage is not applied directly; it
 * is raised through EventController.OnDamage when the attack callback runs. IsFinished reports
 * true only after that callback has run and the attack animation is no longer playing.
 */
using UnityEngine;

/// <summary>
/// Melee attack action - attack close target
/// </summary>
public class MeeleAttackAction : UnitAction
{
	private TargetController _target;
    private MeeleAttackEffect _effect;

	private string _animationName;

	private int _damage;
	private DamageType _damageType;
	/// <summary>
	/// Set by the attack callback, and IsFinished waits on it.
	/// </summary>
	private bool _damageDealt;

    public MeeleAttackAction(MovingUnitController unit, TargetController target, int damage, DamageType damageType, string animationName, MeeleAttackEffect effect)
    {
        _unit = unit;
        _target = target;
        _damage = damage;
        _damageType = damageType;
        _damageDealt = false;
        _effect = effect;

		_animationName = animationName;
    }

    public override void StartAction()
	{
        // The two units are turned in opposite directions along the line between them.
        Vector3 attackDirection = Vector3.Normalize(_unit.transform.position - _target.transform.position);
		_unit.TurnToDirection(attackDirection);
        _target.TurnToDirection(-attackDirection);

        // Play animation
        var unit = _unit.GetComponent<BattleUnitController>();
        unit.PlayAttack(_animationName, () => {
            _damageDealt = true;
            EventController.OnDamage(_unit, _target, _damage, _damageType);
        });

        // Create effect
        if (_effect != null)
        {
            var model = unit.GetModel();
            FX.Effect fx = FX.Effect.Create(_unit, _effect._name, "effect");
            fx.transform.localPosition = new Vector3(0, 0, 0);
            fx.transform.localRotation = unit.GetModel().transform.rotation;

            // With a named body part, the effect is reparented onto that part and reset to its
            // local origin. If the adapter finds no such part, the effect stays where it was
            // placed above.
            if (_effect._bodyPart != string.Empty)
            {
                var adapter = model.GetComponent<UnitAdapter>();
                var bodyPart = adapter.GetBodyPart(_effect._bodyPart);
                if (bodyPart != null)
                {
                    fx.transform.SetParent(bodyPart);
                    fx.transform.localPosition = Vector3.zero;
                    fx.transform.localRotation = Quaternion.identity;
                    fx.transform.localScale = Vector3.one;
                }
            }

            fx.Destroy();
        }
    }

	public override bool IsFinished()
	{
		var info = _unit.Animator.GetCurrentAnimatorStateInfo (0);
		// Checks both the animator state name and a bool parameter of the same name.
		bool animIsPlaying = info.IsName (_animationName) || _unit.Animator.GetBool (_animationName);
		bool finished = !animIsPlaying && _damageDealt;
		return finished;
    }
}

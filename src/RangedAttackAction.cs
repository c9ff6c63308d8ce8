/*
 * Holds projectile settings read from XML and plays one ranged shot. ProjectileProps takes the
 * projectile name from the node text and an optional soundOnHit sound. RangedAttackAction turns
 * shooter and target toward each other and triggers the Attack animation, whose callback fires the
 * projectile. Damage is raised through EventController.OnDamage only when the projectile reports
 * its arrival. The action is finished once the Attack animation has stopped and the projectile has
 * been created and has arrived.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Util class for ranged projectile
/// </summary>
public class ProjectileProps
{
    private string _name;
    private AudioSound _soundOnHit;

    private ProjectileProps()
    {
    }

    public string GetName() { return _name; }
    public AudioSound GetSoundOnHit() { return _soundOnHit; }

    public static ProjectileProps Create(System.Xml.XmlNode node)
    {
        return new ProjectileProps()
        {
            _name = node.InnerText,
            _soundOnHit = ParseSound(node, "soundOnHit")
        };
    }

    private static AudioSound ParseSound(System.Xml.XmlNode node, string type)
    {
        // A missing attribute gives None. Otherwise the text is converted to AudioSound with None
        // passed as the fallback.
        string attrStr = XmlHelper.GetAttr(node, type, null);
        if (attrStr != null)
        {
            return Extensions.ToEnum(attrStr, true, AudioSound.None);
        }
        return AudioSound.None;
    }
}

/// <summary>
/// Ranged attack - fire projectile at target
/// </summary>
public class RangedAttackAction : UnitAction
{
    private int _damage;
    private DamageType _damageType;

    private TargetController _target;
    private ProjectileProps _props;

    private ProjectileController _projectile;
    private bool _projectileCreated;

    public RangedAttackAction(MovingUnitController unit, TargetController target, int damage, DamageType damageType, ProjectileProps props)
    {
        _unit = unit;
        _target = target;
        _damage = damage;
        _damageType = damageType;
        _props = props;

        _projectileCreated = false;
    }
    public override void StartAction()
    {
        Vector3 attackDirection = Vector3.Normalize(_unit.transform.position - _target.transform.position);
        _unit.TurnToDirection(attackDirection);
        _target.TurnToDirection(-attackDirection);

        // Play animation
        var unit = _unit.GetComponent<BattleUnitController>();
        unit.PlayAttack(() => {
            FireProjectile();
        });
    }


    protected void FireProjectile()
    {
        // Spawned 0.6 units above the shooter's position and aimed at the target's transform. The
        // arrival callback clears _projectile before raising damage.
        _projectile = ProjectileController.Create(_props, _unit.transform.position + new Vector3(0,0.6f,0), _target.transform, 
                                                  () => { _projectile = null; EventController.OnDamage(_unit, _target, _damage, _damageType); });
        _projectileCreated = true;
    }

    public override bool IsFinished()
    {
        var info = _unit.Animator.GetCurrentAnimatorStateInfo (0);
        bool animIsPlaying = info.IsName ("Attack") || _unit.Animator.GetBool ("Attack");
        // _projectileCreated keeps the action from finishing before the shot, while _projectile is
        // still null.
        bool projectileFinished = _projectileCreated && _projectile == null;
        bool finished = !animIsPlaying && projectileFinished;
        return finished;
    }
}

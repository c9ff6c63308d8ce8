using UnityEngine;

/// <summary>
/// An object that can be attacked and moved: lives, moves, damage and death. Subclasses give the
/// numbers; here it has none and counts as dead.
/// </summary>
public class TargetController : ModelObjectController
{
    public virtual int Moves
    {
        get { return 0; }
    }

    public virtual int GetMaxMoves()
    {
        return 0;
    }

    // Subclasses take the points first; returns true when no moves are left.
    public virtual bool Exhaust(int movePoints)
    {
        return Moves <= 0;
    }

    public virtual int GetLives()
    {
        return 0;
    }

    public virtual int GetMaxLives()
    {
        return 0;
    }

    public virtual bool IsDead()
    {
        return GetLives() <= 0;
    }

    public virtual int Defense()
    {
        return 0;
    }

    public virtual int CalcRealDamage(int damage, DamageType type)
    {
        return damage;
    }

    // Subclasses apply the damage first; returns true when the target is dead.
    public virtual bool Damage(int damage)
    {
        return IsDead();
    }

    public virtual bool HasPassive<T>() where T : PassiveAbility
    {
        return false;
    }

    public override bool IsStaticObject()
    {
        return false;
    }

    public virtual void PlayBlock()
    {
    }

    public virtual void PlayHitted()
    {
    }

    public virtual void PlayDeath()
    {
    }

    public Collider GetCollider()
    {
        return _model.GetComponentInChildren<Collider>();
    }

    // The nearest body part of the model, or null when the model names none.
    public Transform FindNearestBone(Vector3 point)
    {
        UnitAdapter adapter = _model ? _model.GetComponent<UnitAdapter>() : null;
        Transform nearest = null;
        if (adapter && adapter._parts != null)
        {
            foreach (var part in adapter._parts)
            {
                if (part._transform && (!nearest || Vector3.Distance(part._transform.position, point) < Vector3.Distance(nearest.position, point)))
                    nearest = part._transform;
            }
        }
        return nearest;
    }
}

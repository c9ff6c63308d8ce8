/*
 * Base unit behaviour with overridable defaults: no main attack, walking movement, and MovingTo
 * returning false. SelectedPath holds the chosen path until Cancel clears it, and the move hooks
 * toggle the animator's IsWalking flag.
 */
using UnityEngine;

public class MovingUnitController : TargetController
{
    public virtual Ability MainAttackAbility { get { return null; } }

    public Path SelectedPath
    {
        get;
        set;
    }

    public void Cancel()
    {
        SelectedPath = null;
    }

    public Renderer GetRenderer()
    {
        // Returns the first renderer under _model, or null if there is none.
        var renderers = _model.GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
            return renderers[0];
        else
            return null;
    }

    public virtual void OnStartMoving()
    {
        _animator.SetBool("IsWalking", true);
    }

    public virtual void OnEndMoving()
    {
        _animator.SetBool("IsWalking", false);
    }

    public virtual UnitStats.Movement GetMovementType()
    {
        return UnitStats.Movement.WALKING;
    }

    public virtual bool MovingTo(HexagonController hex)
    {
        return false;
    }
}

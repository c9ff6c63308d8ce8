/*
 * Plays a visual effect prefab as an action. Create instantiates it under a parent, places it at
 * the parent's position, and attaches an EffectAction that keeps the prefab's Animator and an
 * optional callback. An event named "Action" fires that callback. The action counts as finished
 * once the animator's base layer is in a state named End, and StopAction destroys the effect
 * object.
 */
using UnityEngine;
using System;

public class EffectAction : MonoBehaviour, IAction
{
    private GameUIController.EventHandler _onActionCallback = null;
    private Animator _animator;

    public static EffectAction Create(string name, Transform parent, GameUIController.EventHandler actionCallback = null)
    {
        GameObject effect = UnityHelper.CreatePrefab("fx/" + name + "/effectPrefab", parent);
        effect.transform.position = parent.position;
        EffectAction action = effect.AddComponent<EffectAction>();
        action._animator = effect.GetComponent<Animator>();
        action._onActionCallback = actionCallback;
        return action;
    }

    virtual public void StartAction()
    {
    }

    virtual public void InterruptAction()
    {
    }

    virtual public void UpdateAction()
    {
    }

    virtual public void PauseAction()
    {
    }

    virtual public void ResumeAction()
    {
    }

    public void OnEvent(string name)
    {
        // Events with any other name are ignored.
        if (_onActionCallback != null && name == "Action")
        {
            _onActionCallback();
        }
    }

    virtual public void StopAction()
    {
        Destroy(gameObject);
    }

    virtual public bool IsFinished()
    {
        return _animator.GetCurrentAnimatorStateInfo(0).IsName("End");
    }

    virtual public ActionState GetState()
    {
        return IsFinished() ? ActionState.Finished : ActionState.InProgress;
    }
}

public class MeeleAttackEffect
{
    public string _name;
    public string _bodyPart;
}

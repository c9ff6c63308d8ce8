/*
 * Base for GUI panels that open and close through the Animator triggers "Show" and "Hide".
 * Visibility is tracked in _isVisible, so a repeated Show or Hide does nothing. Awake takes the
 * GameUIController from the parent transform, which subclasses use to reach the current player.
 */
using UnityEngine;

public class PanelController : MonoBehaviour
{
    protected GameUIController _gui;
    protected Animator _animator;
    protected bool _isVisible;

    public virtual void Awake()
    {
        _gui = transform.parent.GetComponent<GameUIController>();
        _animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        // Each time the object is enabled it counts as hidden, so the next Show always fires its
        // trigger.
        _isVisible = false;
    }

    public virtual void Show()
    {
        if (_isVisible)
            return;

        // Both triggers are cleared first, so a trigger the Animator has not yet consumed cannot
        // play after this one.
        _animator.ResetTrigger("Hide");
        _animator.ResetTrigger("Show");
        _animator.SetTrigger("Show");
        _isVisible = true;
    }

    public virtual void Hide()
    {
        if (!_isVisible)
            return;

        _animator.ResetTrigger("Hide");
        _animator.ResetTrigger("Show");
        _animator.SetTrigger("Hide");
        _isVisible = false;
    }

    public void SwitchVisibility()
    {
        if (_isVisible)
            Hide();
        else
            Show();
    }

    public bool IsVisible()
    {
        return _isVisible;
    }
}

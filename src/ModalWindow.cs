/*
 * Base behaviour for modal windows: Open plays a sound and fires the animator's "Open" trigger,
 * and Close removes any blur, plays a sound, then fires "Close" or, with no animator, destroys at
 * once. With an animator, Update destroys the window once layer 0 reaches the "End" state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalWindow : MonoBehaviour
{
	public Text _mainText;
	public bool _breakable;
	
	protected PostFX.Effect _blurEffect;
	protected Animator _animator;
	protected bool _isClosing;
	
	protected virtual AudioSound GetOpenSound() { return AudioSound.None; }
	protected virtual AudioSound GetCloseSound() { return AudioSound.None; }
	
	public virtual bool IsBlocking()
	{
		return true;
	}
	
	public virtual void Awake()
	{
		_animator = GetComponent<Animator>();
	}
	
	public virtual void ResetTransform()
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}
	
	public virtual void Open()
	{
		AudioManager.Play(GetOpenSound());
		if(_animator)
			_animator.SetTrigger("Open");
	}
	
	/// <summary>
	/// Does nothing unless _breakable is set.
	/// </summary>
	public void Break()
	{
		if(_breakable)
			Close();
	}
	
	public virtual void Close()
	{
		if(_blurEffect)
			_blurEffect.Destroy();
		AudioManager.Play(GetCloseSound());
		_isClosing = true;
		if(_animator)
			_animator.SetTrigger("Close");
		else
			Destroy();
	}

	protected virtual void Update()
	{
		if(!_animator)
			return;
		if(_animator.GetCurrentAnimatorStateInfo(0).IsName("End"))
			Destroy();
	}
	
	protected virtual void Destroy()
	{
		// Object.Destroy is deferred to the end of the frame, so the window is detached first to
		// be out of its parent when Modals.UpdateChanges runs.
		transform.SetParent(null);
		Modals.UpdateChanges();
		Object.Destroy(gameObject);
	}
	
	protected static T CreateModal<T>(string name) where T : ModalWindow
	{
		var result = UnityHelper.CreatePrefab("gui/modals/" + name).GetComponent<T>();
		result.transform.localPosition = Vector3.zero;
		result.transform.localScale = Vector3.one;
		return result;
	}
}

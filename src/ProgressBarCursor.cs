/*
 * A base for cursors with a "bar" child. Initialize takes that renderer's material into _material,
 * which subclasses then change, and OnDestroy destroys it.
 */
using UnityEngine;

public class ProgressBarCursor : MonoBehaviour
{
	protected Material _material;

	protected virtual void Initialize ()
	{
		Transform barParent = transform.Find ("bar");
		MeshRenderer mr = barParent.GetComponent<MeshRenderer>();
		// Unity's renderer.material returns this renderer's own instance, which is why OnDestroy
		// destroys it.
		_material = mr.material;
		mr.material = _material;
	}

	void OnDestroy ()
	{
		Destroy (_material);
	}
}

/*
 * An input contract in which clicks and drags arrive as Unity pointer event data, long clicks
 * arrive as positions, and rotation and zoom arrive as float values.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface UIController
{
	void OnClick(PointerEventData eventData);
	void OnClickLong(Vector3 position);
	void OnBeginDrag(PointerEventData eventData);
	void OnDrag(PointerEventData eventData);
	void OnEndDrag(PointerEventData eventData);
	void OnKeyPressed(KeyCode key);
	void OnRotation(float value);
	void OnZoom(float value);
}

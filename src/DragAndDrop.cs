using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Items live as the single child of slots, and slots are the children of an adapter. A dragged
/// item follows the pointer; on release the slot under the pointer takes it, through the
/// adapter of that slot: MoveItem into an empty slot, SwapItems with the item already there.
/// </summary>
public static class DragAndDrop
{
	public class Adapter : MonoBehaviour
	{
		public virtual void OnDragStart(Item item)
		{
		}

		public virtual void MoveItem(Item item, Slot srcSlot, Slot dstSlot)
		{
			item.transform.SetParent(dstSlot.transform, false);
		}

		public virtual void SwapItems(Item srcItem, Slot srcSlot, Item dstItem, Slot dstSlot)
		{
			srcItem.transform.SetParent(dstSlot.transform, false);
			dstItem.transform.SetParent(srcSlot.transform, false);
		}

		/// <summary>
		/// Only slots whose Image is a raycast target take a drop.
		/// </summary>
		public void SetSlotsRaycastTargets(bool value)
		{
			foreach (Transform slot in transform) slot.GetComponent<Image>().raycastTarget = value;
		}
	}

	public class Item : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		// The slot the item left; null while no drag is going on.
		private Slot _slot;

		public virtual void Awake()
		{
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			_slot = transform.parent.GetComponent<Slot>();
			GetComponentInParent<Adapter>().OnDragStart(this);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_slot) transform.position = eventData.position;
		}

		/// <summary>
		/// The item first goes back into its slot, so a null eventData only ends the drag.
		/// </summary>
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			Slot srcSlot = _slot;
			if (!srcSlot) return;
			_slot = null;
			transform.localPosition = Vector3.zero;
			if (eventData == null) return;
			Slot dstSlot = FindSlot(eventData.position);
			if (!dstSlot || dstSlot == srcSlot) return;
			Item dstItem = dstSlot.GetComponentInChildren<Item>();
			Adapter adapter = dstSlot.GetComponentInParent<Adapter>();
			if (dstItem) adapter.SwapItems(this, srcSlot, dstItem, dstSlot);
			else adapter.MoveItem(this, srcSlot, dstSlot);
		}

		// Without a UI raycaster the drop target is the topmost slot of this canvas whose rect
		// holds the position.
		private Slot FindSlot(Vector2 position)
		{
			Slot found = null;
			foreach (Slot slot in transform.root.GetComponentsInChildren<Slot>())
			{
				Image image = slot.GetComponent<Image>();
				RectTransform rect = (RectTransform)slot.transform;
				if ((!image || image.raycastTarget) && rect.rect.Contains(rect.InverseTransformPoint(position))) found = slot;
			}
			return found;
		}
	}

	public class Slot : MonoBehaviour
	{
		public int GetIndex() { return transform.GetSiblingIndex(); }
	}
}

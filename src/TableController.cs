/*
 * Holds rows as children of _items and tracks which one is selected. Rows report clicks back
 * through their _table link, and SelectItem updates the selection and every row's look in one
 * pass.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TableController : MonoBehaviour
{
    protected Transform _selection;

    public Transform _items;

    public Transform GetSelection()
    {
        return _selection;
    }

    public void AddItem(GameObject item)
    {
        RectTransform rectTransform = item.GetComponent<RectTransform>();
        rectTransform.SetParent(_items);
        rectTransform.localPosition = new Vector3(0f, 0f, 0f);
        rectTransform.localScale = new Vector3(1f, 1f, 1f);
        TableItemController row = item.GetComponent<TableItemController>();
        // Without this link, the row's click handler has no table to notify.
        row._table = this;
    }

    public void Clear()
    {
        foreach (Transform item in _items)
        {
            // Object.Destroy takes effect at the end of the frame, so the children are still
            // present until then.
            Object.Destroy(item.gameObject);
        }
    }

    protected virtual void OnItemSelect(Transform selection)
    {
        _selection = selection;
    }

    public virtual void SelectItem(int index)
    {
        Transform child = _items.GetChild(index);
        // Subclasses can react through OnItemSelect before the row looks change.
        OnItemSelect(child);
        foreach (Transform item in _items)
        {
            TableItemController row = item.GetComponent<TableItemController>();
            row.Select(item.GetSiblingIndex() == index);
        }
    }

    public void DeselectItems()
    {
        foreach (Transform item in _items)
        {
            TableItemController row = item.GetComponent<TableItemController>();
            row.Select(false);
        }
        _selection = null;
    }
}

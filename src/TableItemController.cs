/*
 * Base row behaviour: a click plays the row's sound and asks its table to select the row by its
 * sibling index. Subclasses override the look, the sound and the sort order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TableItemController : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
    public enum Type
    {
        NAME = 0,
        SIZE = 1,
        PLAYERS = 2,
        TURNS = 3
    }

    protected string _file;

    public TableController _table;

    public virtual AudioSound GetSound()
    {
        return AudioSound.None;
    }

    public string GetTextFile()
    {
        return _file;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.Play(GetSound(), null);
        _table.SelectItem(transform.GetSiblingIndex());
    }

    public virtual void Select(bool selected)
    {
        // Selected rows are opaque and all other rows are half transparent.
        Color color = (selected ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f));
        Image image = GetComponent<Image>();
        image.color = color;
    }

    public virtual int Compare(TableItemController item, Type type)
    {
        // Returning 0 treats all rows as equal unless a subclass overrides this.
        return 0;
    }
}

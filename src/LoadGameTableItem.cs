/*
 * A load-game row that ignores clicks arriving within 0.15 seconds of the last accepted click.
 * When its slot is empty, it clears the table selection instead of selecting itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LoadGameTableItem: SaveGameTableItem
{
    float _lastClickTime;
    float _clickInterval = 0.15f;

    public override void OnPointerClick(PointerEventData eventData)
    {
        // A click accepted at 10.0 blocks a click at 10.1, because 10.15 is greater than 10.1.
        if (_lastClickTime + _clickInterval > Time.time)
            return;

        _lastClickTime = Time.time;

        if (_isEmpty)
            _table.DeselectItems();
        else
            base.OnPointerClick(eventData);
    }
}

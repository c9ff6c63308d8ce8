/*
 * Draws a selection marker under a battle unit that appears while the unit has its turn. Create
 * builds it from a prefab and subscribes it to the battle UI's unit-selection event. OnDestroy
 * removes that subscription. NewTurn and EndTurn set whether the cursor may show at all. Selection
 * events then hide it when a unit of the same owner is picked, and show it again when the
 * selection is cleared.
 */
using UnityEngine;

public class ActiveCursor : MonoBehaviour {
    private bool _visible = false;
    private bool _isActive = false;
    private Animator _animator;
    private BattleUnitController _unit;
    /// <summary>
    /// The handler is stored so that OnDestroy can unsubscribe the same delegate instance that
    /// Create added.
    /// </summary>
    private BattleUIController.UnitSelection _delegatedMethod;

    public static ActiveCursor Create(BattleUnitController unit) {
        GameObject cursorGo = UnityHelper.CreatePrefab("cursors/activeCursor/activeCursorPrefab", unit.transform);
        cursorGo.transform.localPosition = Vector3.zero;
        ActiveCursor cursor = cursorGo.GetComponent<ActiveCursor>();
        cursor._animator = cursorGo.GetComponent<Animator>();
        cursor._unit = unit;
        cursor._delegatedMethod = (selection) => cursor.OnUnitSelection(selection);
        BattleUIController.OnUnitSelection += cursor._delegatedMethod;
        return cursor;
    }

    public void NewTurn() {
        _isActive = true;
        Show();
    }
    public void EndTurn() {
        // Hide must run before _isActive is cleared, because Hide returns early when the cursor is
        // inactive and the marker would stay visible.
        Hide();
        _isActive = false;
    }

    private void Show() {
        if (_visible || !_isActive || _unit.IsDead()) {
            return;
        }
        _animator.ResetTrigger("Hide");
        _animator.SetTrigger("Show");
        _visible = true;
    }
    private void Hide() {
        // Nothing happens once the unit is dead, so a dead unit's cursor keeps whatever state it
        // had.
        if (!_visible || !_isActive || _unit.IsDead()) {
            return;
        }
        _animator.SetTrigger("Hide");
        _visible = false;
    }

    public void OnUnitSelection(BattleUnitController selection) {
        // A null selection means nothing is selected. By Unity's object truth test, a destroyed
        // unit also counts as null.
        if (!_visible && !selection && _unit.IsActive()) {
            Show();
        } else  if (_visible && selection && selection.GetOwner() == _unit.GetOwner()) {
            Hide();
        }
    }

    protected void OnDestroy() {
        BattleUIController.OnUnitSelection -= _delegatedMethod;
    }
}

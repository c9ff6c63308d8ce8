/*
 * Turns player input on the hex map into game actions: clicks and long presses are resolved to a
 * hex, then routed through the selected unit, ability and target. Selection is layered. Selecting
 * a unit resets the ability, which defaults to the unit's main attack, and selecting an ability
 * resets the target. Running actions form a stack: only the newest is updated each frame, and
 * older ones stay paused until it finishes. Turn and round counting, button visibility and camera
 * drag, rotation and zoom also pass through here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameUIController : MonoBehaviour, UIController, IResolutionHandler
{
    protected PlayerController _currentPlayer;
    protected MovingUnitController _selectedUnit;
    protected Ability _selectedAbility;
    protected HexagonController _selectedAbilityTarget;

    private TargetCursor _targetCursor;

    public PathController _pathController;
    public MapController _playground;
    public CameraController _camera;
    public GameController _game;

    public int _roundNumber = 1;
    public List<ButtonController> _userButtons = new List<ButtonController>();

    /// <summary>
    /// Stack of running actions: the last node is the active one, and every earlier one was paused
    /// when a newer one was pushed.
    /// </summary>
    protected LinkedList<ActionContext> _actions = new LinkedList<ActionContext>();

    public PlayerController CurrentPlayer()
    {
        return _currentPlayer;
    }
    public MovingUnitController SelectedUnit() { return _selectedUnit; }
    public HexagonController GetAbilityTarget() { return _selectedAbilityTarget; }

    public int GetRound()
    {
        return _roundNumber;
    }

    public void SetPlayer(PlayerController player)
    {
        _currentPlayer = player;
    }

    protected ActionContext CurrentActionContext()
    {
        return _actions.Count > 0 ? _actions.Last.Value : null;
    }

    /// <summary>
    /// Pops the finished action, resumes the one beneath it, then stops the finished action and
    /// reports its state to its callback. If a human player's unit finished while its selected path
    /// still ends on another hex and is not ranged, the path's last hex becomes the target again,
    /// so one more click on it continues the move.
    /// </summary>
    protected virtual void ActionFinished(ActionContext ac)
    {
        _actions.Remove(ac);
        ActionContext current = CurrentActionContext();
        if (current != null)
        {
            current.action.ResumeAction();
        }

        ActionState newState = ac.action.GetState();
        if (ac != null && ac.action != null)
        {
            ac.Finish(ac.action.GetState());
        }
        if (_selectedUnit && _selectedUnit.GetOwner().IsHuman() && newState == ActionState.Finished) {
            HexagonController lastHex = _selectedUnit.SelectedPath != null ? _selectedUnit.SelectedPath.LastHex() : null;
            if (lastHex && _selectedUnit.Hex != lastHex && _selectedUnit.SelectedPath._type != Path.PathType.RANGED)
            {
                SelectAbilityTarget(lastHex);
            }
        }
    }

    /// <summary>
    /// Starts the action at once. If it already finished during StartAction, its callback fires
    /// immediately and it never enters the stack. Otherwise the current top is paused and the new
    /// action becomes active.
    /// </summary>
    public void SetAction(IAction action, ActionHandler onFinished = null)
    {
        if (action == null)
        {
            return;
        }
        ActionContext actionContext = new ActionContext(action, onFinished);
        action.StartAction();

        if (action.IsFinished() == false)
        {
            ActionContext currentAc = CurrentActionContext();
            if (currentAc != null)
            {
                currentAc.action.PauseAction();
            }
            _actions.AddLast(actionContext);
        } else
        {
            actionContext.Finish(actionContext.action.GetState());
        }
    }

    /// <summary>
    /// Empties the stack without invoking any onFinished callback, since Stop is used rather than
    /// Finish.
    /// </summary>
    public void StopAction()
    {
        foreach (ActionContext context in _actions)
        {
            context.Stop();
        }
        _actions.Clear();
    }

    /// <summary>
    /// Asks every action to interrupt but leaves them on the stack; Update removes the top one once
    /// it reports finished, which then runs its callback.
    /// </summary>
    public void InterruptAction()
    {
        foreach (ActionContext context in _actions)
        {
            context.Interrupt();
        }
        SelectAbilityTarget(null);
    }

    public IAction CurrentAction()
    {
        return _actions.Count > 0 ? _actions.Last.Value.action : null;
    }

    public bool IsActionInProgress()
    {
        return _actions.Count > 0;
    }

    public delegate void EventHandler();
    public delegate void ActionHandler(ActionState state);

    /// <summary>
    /// Advances only the top action. The Contains check skips finishing when there is no action, or
    /// when the context left the stack during UpdateAction.
    /// </summary>
    public virtual void Update()
    {
        ActionContext current = CurrentActionContext();
        if (current != null)
        {
            current.action.UpdateAction();
        }
        if (_actions.Contains(current) && current.action.IsFinished())
        {
            ActionFinished(current);
        }
    }

    public virtual void Activate()
    {
        gameObject.SetActive(true);
        _playground.gameObject.SetActive(true);
    }

    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
        _playground.gameObject.SetActive(false);
    }

    public virtual void ShowUserInterface()
    {
        foreach (ButtonController button in _userButtons)
        {
            button.Show();
        }
    }

    public virtual void HideUserInterface()
    {
        foreach (ButtonController button in _userButtons)
        {
            button.Hide();
        }
    }

    protected void MoveCamera(GameObjectController goc)
    {
        if (_camera != null && goc != null)
        {
            _camera.Move(goc.transform.position);
        }
    }

    protected class ActionContext
    {
        public IAction action;
        public ActionHandler onFinished;

        public ActionContext(IAction action, ActionHandler onFinished = null)
        {
            this.action = action;
            this.onFinished = onFinished;
        }
        public void Clear()
        {
            this.action = null;
            this.onFinished = null;
        }
        public void Stop()
        {
            if (this.action != null)
            {
                this.action.StopAction();
            }
        }
        public void Interrupt()
        {
            if (this.action != null)
            {
                this.action.InterruptAction();
            }
        }
        public void Finish(ActionState state)
        {
            Stop();
            if (onFinished != null)
            {
                onFinished(state);
            }
        }
    }

    /// <summary>
    /// Projects the screen position onto the map and returns the occupant's object if that hex is
    /// occupied, the hex object otherwise, or null when no hex is found.
    /// </summary>
    public GameObject Select(Vector3 mousePosition)
    {
        Vector3 position = MapController.GetWorldPosition(_camera._mainCamera, mousePosition);
        GameObject hexObj = _playground.GetHexagonObject(position);

        GameObjectController gOC = hexObj ? hexObj.GetComponent<HexagonController>().OccupiedBy : null;
        return gOC ? gOC.gameObject : hexObj;
    }

    public virtual void NewRound()
    {
        ++_roundNumber;
    }

    public virtual void NewTurn(PlayerController playing)
    {
    }

    public virtual PlayerController NextPlayer()
    {
        return _game.NextPlayer(_currentPlayer);
    }

    public virtual PlayerController FirstPlayer()
    {
        return _game.FirstPlayer();
    }

    /// <summary>
    /// When the next player equals the first player, the order has wrapped, so a new round begins
    /// before the turn passes; selections are then cleared.
    /// </summary>
    public virtual void EndTurn()
    {
        PlayerController next = NextPlayer();
        if (next == FirstPlayer())
        {
            NewRound();
        }
        SetPlayer(next);
        NewTurn(next);
        Cancel();
    }

    /// <summary>
    /// After SelectUnit(null), CanSelectUnitActions is false, so the ability ends up null rather
    /// than falling back to a main attack.
    /// </summary>
    public void Cancel()
    {
        SelectAbility(null);
        SelectUnit(null);
        SelectAbilityTarget(null);
    }

    public void CancelAbility()
    {
        SelectAbility(null);
    }

    /// <summary>
    /// True only for a living selected unit owned by the current player, and then only for a human
    /// player unless debug mode is on.
    /// </summary>
    protected bool CanSelectUnitActions()
    {
        if (_selectedUnit == null || _selectedUnit.IsDead() || _selectedUnit.GetOwner() != _currentPlayer)
            return false;

        if (_game._debugMode)
            return true;

        return _currentPlayer.Type() == PlayerController.PlayerType.Human;
    }

    /// <summary>
    /// Reselecting the same unit does nothing and keeps the ability. Otherwise the previous unit is
    /// cancelled and the ability is reset, which for a controllable unit falls back to its main
    /// attack.
    /// </summary>
    public virtual void SelectUnit(GameObject selection, bool moveCamera = false)
    {
        MovingUnitController unit = selection ? selection.GetComponent<MovingUnitController>() : null;
        if (_selectedUnit == unit)
        {
            return;
        }

        if (_selectedUnit)
        {
            _selectedUnit.Cancel();
        }

        _selectedUnit = unit;
        SelectAbility(null);
        if (moveCamera)
        {
            MoveCamera(_selectedUnit);
        }
    }

    public void OnSelectAbility(Ability ability, GameObject unit)
    {
        SelectUnit(unit);
        SelectAbility(ability);
    }

    /// <summary>
    /// Choosing the already selected non-null ability keeps the current target. Any other choice
    /// clears the target, and a null choice becomes the unit's main attack when unit actions are
    /// allowed.
    /// </summary>
    protected virtual void SelectAbility(Ability ability)
    {
        if (_selectedAbility != null && _selectedAbility == ability)
            return;

        _selectedAbility = ability;
        SelectAbilityTarget(null);
        if (_selectedAbility == null && CanSelectUnitActions())
        {
            _selectedAbility = _selectedUnit.MainAttackAbility;
        }
    }

    /// <summary>
    /// Removes any existing cursor first; a new one is placed only when there is a target and the
    /// selected ability is a MagicAbility.
    /// </summary>
    public virtual void SelectAbilityTarget(HexagonController target)
    {
        if (_targetCursor)
        {
            _targetCursor.Destroy();
        }
        _selectedAbilityTarget = target;
        if (_selectedAbilityTarget && _selectedAbility as MagicAbility != null)
            _targetCursor = TargetCursor.Create(_selectedAbilityTarget, _selectedAbilityTarget.transform);
    }

    public virtual void HighlightNothing()
    {
        _pathController.HidePath();
        _playground.HighlightHexes(null, 0);
        _playground.HighlightRange(null, 0);
    }

    void UpdatePlayerHighlight()
    {
        if (_selectedAbility != null)
        {
            _selectedAbility.Highlight(this);
        }
        else
        {
            HighlightNothing();
        }
    }

    /// <summary>
    /// OnGUI runs on every GUI event, so the ability highlight, or a cleared map, is refreshed
    /// continuously while a player is set.
    /// </summary>
    public virtual void OnGUI()
    {
        if (_currentPlayer != null)
        {
            UpdatePlayerHighlight();
        }
    }

    protected virtual void ClickSelectedUnit(HexagonController hex)
    {
        SelectUnit(null);
    }

    protected virtual void ClickEnemyUnit(GameObjectController gOC)
    {
    }

    /// <summary>
    /// Handles a click no ability consumed and returns whether it did anything. Clicking the
    /// selected unit calls ClickSelectedUnit, and another own unit gets selected. An enemy is left
    /// unhandled while an ability is selected. An unoccupied hex whose base has PlaceInfo opens the
    /// place window.
    /// </summary>
    protected virtual bool ClickOther(HexagonController hex)
    {
        ModelObjectController modelOC = hex.OccupiedBy ? hex.OccupiedBy.GetComponent<ModelObjectController>() : null;
        if (modelOC != null)
        {
            if (_selectedUnit == modelOC)
                ClickSelectedUnit(hex);
            else if (modelOC.GetOwner() == _currentPlayer)
                SelectUnit(modelOC.gameObject);
            else
            {
                if (_selectedAbility != null)
                    return false;
                ClickEnemyUnit(modelOC);
            }
            return true;
        }
        PlaceInfo prop = hex.BasedBy != null ? hex.BasedBy.GetComponent<PlaceInfo>() : null;
        if (prop != null)
        {
            Modals.Open(PlaceWindow.Create(prop));
            return true;
        }
        return false;
    }

    /// <summary>
    /// CanDeselect resets the ability, which goes back to the main attack if allowed; the target is
    /// cleared in every case.
    /// </summary>
    protected void DoSelectedAbility(GameObject hex)
    {
        if (_selectedAbility.DoAction(hex, this) == AbilityReturn.CanDeselect)
        {
            SelectAbility(null);
        }
        SelectAbilityTarget(null);
    }

    protected void DeselectPath()
    {
        _selectedUnit.SelectedPath = null;
        SelectAbilityTarget(null);
    }

    /// <summary>
    /// Two-step targeting: the first click lets the ability judge the hex and, if accepted, marks
    /// it as target; a second click on that same target executes the ability.
    /// </summary>
    protected virtual void Click(HexagonController hex)
    {
        if ((_selectedAbility != null) && _selectedAbilityTarget == hex)
        {
            DoSelectedAbility(hex.gameObject);
            return;
        }
        
        if (_selectedAbility != null)
        {
            bool moveOrAttack = (_selectedUnit && _selectedAbility == _selectedUnit.MainAttackAbility);
            AbilityReturn result = _selectedAbility.SelectTarget(hex.gameObject, this);
            // Any result other than Failed or CanDeselect accepts the hex. CanDeselect turns the
            // click into a plain selection click. Failed shows a wrong-target cursor, drops the
            // unit's path and squeezes the hex's environment objects if there are any.
            if (result != AbilityReturn.Failed && result != AbilityReturn.CanDeselect)
            {
                SelectAbilityTarget(hex);
            }
            else if (result == AbilityReturn.CanDeselect)
            {
                ClickOther(hex);
            }
            else if (result == AbilityReturn.Failed)
            {
                WrongCursor.Create(hex);
                if (_selectedUnit)
                {
                    DeselectPath();
                }
                if ((hex.GetEnvironment().childCount > 0))
                {
                    FX.IntervalEffect.Create<FX.SqueezeEffect>(hex.GetEnvironment().gameObject);
                }
            }
            return;
        }
        ClickOther(hex);
    }

    protected virtual bool IsValidRaycastTarget(GameObjectController gOC)
    {
        return true;
    }

    /// <summary>
    /// Sorted hits are scanned for the first Target or MainTarget hit whose controller, found on
    /// the collider or its parent, passes IsValidRaycastTarget. The field of its nearest self or
    /// proxy at the hit point is used. Without such a hit, the hex under the position is used.
    /// </summary>
    HexagonController SelectTargetField(Vector3 position)
    {
        GameObject hexObj = null;

        Vector3 worldPos = MapController.GetWorldPosition(_camera._mainCamera, position);
        HexagonController hex = _playground.GetHex(worldPos);

        Ray ray = _camera._mainCamera.ScreenPointToRay(position);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        RayHitsComparer comparer = new RayHitsComparer();
        Array.Sort(hits, comparer);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.tag == "Target" || hit.collider.gameObject.tag == "MainTarget")
            {
                GameObject gO = hit.collider.gameObject;
                GameObjectController gOC = gO.transform.GetComponent<GameObjectController>();
                if (gOC == null)
                {
                    gOC = gO.transform.parent.GetComponent<GameObjectController>();
                }
                if (gOC && IsValidRaycastTarget(gOC))
                {
                    gOC = gOC.GetNearestMeOrProxy(hit.point);
                    hexObj = gOC.GetField();
                }
                if (hexObj != null)
                {
                    break;
                }
            }
        }

        if (hexObj == null && hex != null)
        {
            hexObj = hex.gameObject;
        }

        return hexObj != null ? hexObj.GetComponent<HexagonController>() : null;
    }

    /// <summary>
    /// While any action runs, a click only interrupts it and selects nothing.
    /// </summary>
    public void OnClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (_currentPlayer == null || (!_currentPlayer.IsHuman() && !_game._debugMode))
            return;

        if (IsActionInProgress())
        {
            InterruptAction();
            return;
        }

        HexagonController hex = SelectTargetField(eventData.position);
        if (hex == null)
        {
            return;
        }

        Click(hex.GetComponent<HexagonController>());
    }

    /// <summary>
    /// Only objects with PlaceInfo react: the place window opens and the object plays a squeeze
    /// effect.
    /// </summary>
    protected virtual void ClickLong(GameObjectController gOC)
    {
        PlaceInfo prop = gOC.GetComponent<PlaceInfo>();
        if (prop)
        {
            Modals.Open(PlaceWindow.Create(prop));
            FX.IntervalEffect.Create<FX.SqueezeEffect>(gOC.gameObject);
        }
    }

    /// <summary>
    /// The hex's occupant is checked first, then what the hex is based on; with neither, nothing
    /// happens.
    /// </summary>
    public void OnClickLong(Vector3 position)
    {
        HexagonController hex = SelectTargetField(position);
        if (hex == null)
        {
            return;
        }
        GameObjectController gOC = hex._occupiedBy;
        if (gOC == null)
        {
            gOC = hex.BasedBy;
            if (gOC == null)
            {
                return;
            }
        }

        ClickLong(gOC);
    }

    public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        _camera.OnBeginDrag(eventData.position);
    }

    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        _camera.OnDrag(eventData);
    }

    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }

    /// <summary>
    /// MainTarget hits come before Target hits, and both before untagged hits; MainTargets sort
    /// farthest first, Targets nearest first.
    /// </summary>
    private class RayHitsComparer : IComparer<RaycastHit> {

        public int Compare(RaycastHit h1, RaycastHit h2)
        {
            string t1 = h1.collider.gameObject.tag;
            string t2 = h2.collider.gameObject.tag;
            
            if (t1 == t2)
            {
                // Same tag: MainTarget hits at distances 3 and 5 compare as -1 times -1 = 1, so
                // the one at 5 comes first; other equal tags, untagged included, sort nearest
                // first.
                return h1.distance.CompareTo(h2.distance) * (t1 == "MainTarget" ? -1 : 1);
            }
            // With different tags, h1 comes first if it is MainTarget, or if it is Target against
            // anything but MainTarget; otherwise h2 comes first.
            if (t1 == "MainTarget" || (t1 == "Target" && t2 != "MainTarget"))
            {
                return -1;
            }
            return 1;
        }
    }

    public void OnKeyPressed(KeyCode key) { }
    public virtual void OnRotation(float value)
    {
        _camera.Rotate(value);
    }

    public virtual void OnZoom(float value)
    {
        _camera.Zoom(value);
    }

    public virtual void OnChangeResolution(Vector2 resolution)
    {
        GetComponent<RectTransform>().sizeDelta = resolution;
    }
}

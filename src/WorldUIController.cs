/*
 * Runs the world-map turn loop and its screens. Awake caches the child panels. Update runs each
 * player's WorldThink every frame and ends the turn once every player that thought reports
 * completion. A human turn starts through a new-turn modal and ends through OnEndTurn, PreEndTurn
 * and a delayed EndTurn, which keeps the selection and last target for the next turn. Clicks on
 * hexes move, attack, select an army or town, or open an action-choice popup. Battles open a
 * battle window when a human takes part and otherwise go to AutoResolveBattle; StoreState and
 * RestoreState pause and resume the map view.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldUIController : GameUIController
{
    private delegate void ArmyAction(ArmyController army);
    /// <summary>
    /// Static, so any code can raise it without holding a reference; every controller that has run
    /// Awake reselects and refreshes on it.
    /// </summary>
    private static event ArmyAction OnArmyChanged;

    private GameMenuController _gameMenu = null;
    private ArmyPanelController _armyPanel = null;
    private KingdomPanelController _kingdomPanel = null;
    private TownPanelController _townPanel = null;
    private ResourcesPanel _resourcesPanel = null;
    private DatePanelController _datePanel = null;
    private TurnPanelController _turnPanel = null;


    private DirectionsController _directions = null;

    public Animator _buttonEndTurnAnimator = null;
    public Animator _buttonGameMenuAnimator = null;

    public GameObject _armySelectionCursor = null;

    private bool _firstRound = false;

    /// <summary>
    /// Kept so OnDestroy removes the same delegate instance that Awake added; a new anonymous
    /// delegate would not match, and the destroyed controller would stay subscribed to the static
    /// event.
    /// </summary>
    private ArmyAction _delegateArmyAction;

    /// <summary>
    /// Raises the static event directly, so at least one controller must have subscribed in Awake
    /// before this is called.
    /// </summary>
    public static void EventOnArmyChanged(ArmyController army = null)
    {
        WorldUIController.OnArmyChanged(army);
    }

    /// <summary>
    /// Has the same effect as EventOnArmyChanged: the produced army becomes the selection and the
    /// panels refresh.
    /// </summary>
    public static void EventOnArmyProduced(ArmyController army)
    {
        WorldUIController.OnArmyChanged(army);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    public void SetRound(int value)
    {
        _roundNumber = value;
        _datePanel.SetRound(_roundNumber);
    }
    
    private void Awake()
    {
        // Each panel is found by its child name under this transform; if a child is renamed,
        // transform.Find returns null and this line throws.
        _gameMenu = transform.Find("gameMenu").GetComponent<GameMenuController>();

        _armyPanel = transform.Find("armyPanel").GetComponent<ArmyPanelController>();

        _kingdomPanel = transform.Find("kingdomPanel").GetComponent<KingdomPanelController>();

        _townPanel = transform.Find("townPanel").GetComponent<TownPanelController>();

        _resourcesPanel = transform.Find("resourcesPanel").GetComponent<ResourcesPanel>();
        _datePanel = transform.Find("datePanel").GetComponent<DatePanelController>();
        _turnPanel = transform.Find("turnPanel").GetComponent<TurnPanelController>();

        _directions = transform.Find("directions").GetComponent<DirectionsController>();

        _delegateArmyAction = delegate (ArmyController army)
        {
            // A null army, the default of EventOnArmyChanged, only refreshes and leaves the
            // selection unchanged.
            if(army)
            {
                SelectUnit(army.gameObject);
            }
            Refresh();
        };
        WorldUIController.OnArmyChanged += _delegateArmyAction;
    }

    private void OnDestroy()
    {
        WorldUIController.OnArmyChanged -= _delegateArmyAction;
    }


    public override void Update()
    {
        base.Update();

        // A blocking modal cancels any running action and pauses all player thinking for this
        // frame.
        bool blockingModal = Modals.IsThereBlockingModal();

        if (IsActionInProgress() && blockingModal)
        {
            StopAction();
        }

        if (blockingModal)
        {
            return;
        }

        Boolean thinkingComplete = true;

        foreach (PlayerController pl in _game.Players)
        {
            // With alternating turns only the current player thinks; with simultaneous turns every
            // player does.
            if (!GameConfiguration._simultaneousTurns && _currentPlayer != pl)
                continue;

            // thinkingComplete stays true only if every player that thought returned true, so one
            // unfinished player keeps the turn open.
            thinkingComplete &= pl.WorldThink(this, _playground.GetComponent<WorldMapController>());
            // An action started by a player ends this frame's pass before EndTurn can run.
            if (IsActionInProgress())
            {
                return;
            }
        }
        if (thinkingComplete)
        {
            EndTurn();
        }
    }

    public WorldState StoreState()
    {
        ArmyController army = _selectedUnit as ArmyController;
        WorldState state = new WorldState();

        state._cameraPosition = _camera.GetPosition();

        state._isNight = DayTimeController.IsNight();
        // Only an army of the current player is remembered, so RestoreState never selects a
        // foreign unit.
        if (army && army.GetOwner() == CurrentPlayer())
        {
            state._selectedArmy = _selectedUnit;
        }

        // The map is forced to day while paused; _isNight lets RestoreState bring night back.
        if (state._isNight)
        {
            DayTimeController.SetDay();
        }

        SelectUnit(null);

        // Humans hide the full interface; on computer turns only the turn panel is shown, so only
        // it is hidden.
        if (CurrentPlayer().IsHuman())
        {
            HideUserInterface();
            _resourcesPanel.Hide();
        }
        else
        {
            _turnPanel.Hide();
        }

        return state;
    }

    public void RestoreState(WorldState state)
    {
        // The stored army may have died during the pause, and then the selection is cleared.
        if (state._selectedArmy && !state._selectedArmy.IsDead())
        {
            SelectUnit(state._selectedArmy.gameObject);
        }
        else
        {
            SelectUnit(null);
        }
        if (state._isNight)
        {
            DayTimeController.SetNight();
        }

        _camera.SetPosition(state._cameraPosition);

        // Reset runs only after the stored values have been put back into the scene.
        state.Reset();

        if (CurrentPlayer().IsHuman())
        {
            ShowUserInterface();
            _resourcesPanel.Show();
        }
        else
        {
            _turnPanel.Show();
        }

        // Visibility is recomputed for the current player once the camera and selection are back.
        UpdateVisibility();
    }

    public void UpdateVisibility()
    {
        WorldMapController wmc = _playground.GetComponent<WorldMapController>();
        wmc.UpdateVisibility(CurrentPlayer());
    }
    public void HideVisibility()
    {
        WorldMapController wmc = _playground.GetComponent<WorldMapController>();
        wmc.HideVisibility();
    }

    public void Refresh()
    {
        // Clears the selection when the unit is missing or dead. Otherwise it reloads the army
        // panel for human-owned armies, then rebuilds the kingdom army list for the current
        // player.
        if (_selectedUnit == null || _selectedUnit.IsDead() || _selectedUnit.gameObject == null)
        {
            SelectUnit(null);
        }
        else if (_selectedUnit)
        {
            ArmyController army = _selectedUnit.GetComponent<ArmyController>();
            if (army.GetOwner().IsHuman())
            {
                _armyPanel.SetArmy(army);
            }
        }
        _kingdomPanel.RecreateArmies(_currentPlayer);
    }

    public override void Activate()
    {
        base.Activate();
        _camera.Initialize(true, false);
    }

    public override void Deactivate()
    {
        _armyPanel.SetArmy(null);
        base.Deactivate();
    }

    public void OnNewGame()
    {
        // Marks the coming turn as the first of this session, so NewTurn can place the camera and
        // visibility for a single-player human.
        _firstRound = true;
    }

    public void OnLoadGame()
    {
        _firstRound = true;
    }

    public override void NewRound()
    {
        // _firstRound is cleared whenever a round starts.
        bool firstRound = _firstRound;
        _firstRound = false;

        base.NewRound();
        _datePanel.SetRound(GetRound());

        // Every player, not only the current one, is told the new round number.
        foreach (Transform child in _game.Players.transform)
        {
            child.GetComponent<PlayerController>().NewWorldRound(GetRound());
        }

        WorldMapController wmc = _playground.GetComponent<WorldMapController>();
        wmc.NewRound();
    }

    public override void NewTurn(PlayerController player)
    {
        base.NewTurn(player);

        player.NewWorldTurn();

        _turnPanel.SetPlayer(player);

        Refresh();

        Boolean isHuman = player.IsHuman();

        if(isHuman)
        {
            // Only in the first round of a single-player game is the camera placed before the
            // modal opens; after that it stays where the player left it.
            if (GameConfiguration.IsSinglePlayer() && _firstRound)
            {
                UpdateVisibility();
                _camera.SetPosition(player.GetLastCameraPos());
                _camera.ZoomIn();
            }

            // The turn starts only when the new-turn window calls back into OnNewTurn.
            Modals.Open(NewTurnWindow.Create(this, delegate ()
            {
                OnNewTurn(player as HumanPlayer);
            }));
        }
    }

    private void OnNewTurn(HumanPlayer humanPlayer)
    {
        // Brings back daylight and the interface that PreEndTurn switched off.
        DayTimeController.SetDay();
        _resourcesPanel.Show();
        ShowUserInterface();

        // In local multiplayer, EndTurn hid the map, so the camera and visibility are set again
        // for this player.
        if(GameConfiguration._gameType == GameType.LocalMultiplayer)
        {
            _camera.SetPosition(CurrentPlayer().GetLastCameraPos());
            UpdateVisibility();
            _camera.ZoomIn();
        }

        humanPlayer.BeginWorldTurn();

        // Restores the army and hex that EndTurn stored; the stored hex is clicked again only when
        // an army was reselected.
        GameObject selected = humanPlayer.RestoreSelectedArmy();
        SelectUnit(selected);
        if (selected != null && humanPlayer._lastSelectedHex)
        {
            Click(humanPlayer._lastSelectedHex);
        }
    }

    public void OnEndTurn()
    {
        // Only a human turn can be ended from the interface.
        if (!CurrentPlayer().IsHuman())
        {
            return;
        }
        EventHandler preEndTurn = delegate ()
        {
            PreEndTurn();
        };

        // An unused army triggers a yes/no window first: the first callback ends the turn, and the
        // second selects that army and moves the camera to it.
        ArmyController unusedArmy = CurrentPlayer().GetUnusedArmy();
        if (unusedArmy)
        {
            Modals.Open(YesNoWindow.Create(Localization.Get("$GUI_MODAL_ARMIES_MOVEMENT_QUESTION"),
                preEndTurn,
                delegate ()
                {
                    SelectUnit(unusedArmy.gameObject, true);
                },
                Localization.Get("$GUI_MODAL_ARMIES_MOVEMENT_ANSWER")));
        }
        else
        {
            preEndTurn();
        }
    }

    private void PreEndTurn()
    {
        AudioManager.Play(AudioSound.DayEnd);
        DayTimeController.SetNight();

        if(GameConfiguration._gameType == GameType.LocalMultiplayer)
        {
            _camera.ZoomOut();
            _resourcesPanel.Hide();
        }
        
        HideUserInterface();
        // EndTurn is invoked by name one second later, so the night transition shows first; the
        // method must keep this exact name.
        Invoke("EndTurn", 1f);
    }

    /// <summary>
    /// Reached from PreEndTurn, or from Update once all thinking is complete.
    /// </summary>
    public override void EndTurn()
    {
        WorldMapController wmc = _playground.GetComponent<WorldMapController>();

        if (CurrentPlayer().IsHuman())
        {
            if (GameConfiguration._gameType != GameType.Tutorial)
            {
                // Saves one autosave per game type, for example
                // persistentDataPath/LocalMultiplayer/autosave.dat; tutorials are not saved.
                string basePath = Application.persistentDataPath + "/" + GameConfiguration._gameType.ToString();
                string path = basePath + "/autosave.dat";

                _game.SaveGame(path);
            }

            HumanPlayer player = CurrentPlayer() as HumanPlayer;
            // The selection and last ability target are kept on the player so OnNewTurn can
            // restore them next turn.
            player.StoreSelectedArmy(_selectedUnit ? _selectedUnit.gameObject : null);
            player._lastSelectedHex = _selectedAbilityTarget;

            if (GameConfiguration._gameType == GameType.LocalMultiplayer)
            {
                // Hides the map so the next local player does not see this player's view.
                HideVisibility();
            }
        }
        
        _currentPlayer.EndWorldTurn();
        // With simultaneous turns, ending a turn starts a new round and a turn for every player,
        // then calls Cancel.
        if (GameConfiguration._simultaneousTurns)
        {
            NewRound();
            foreach (PlayerController player in _game._players)
            {
                NewTurn(player);
            }
            Cancel();
        }
        else
        {
            base.EndTurn();
        }

    }

    public override void ShowUserInterface()
    {
        base.ShowUserInterface();
        _directions.Show();
        _kingdomPanel.gameObject.SetActive(true);
    }

    public override void HideUserInterface()
    {
        base.HideUserInterface();
        _directions.Hide();
        _kingdomPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the selection carries an ArmyController owned by the given player,
    /// and that player is human or debug mode is on.
    /// </summary>
    private Boolean IsArmyValid(MovingUnitController selection, PlayerController player)
    {
        if (selection == null)
        {
            return false;
        }

        ArmyController army = _selectedUnit.gameObject.GetComponent<ArmyController>();
        if (army == null)
        {
            return false;
        }

        PlayerController owner = army.GetOwner();
        if (owner == player)
        {
            if (owner.IsHuman() || _game._debugMode)
            {
                return true;
            }
        }

        return false;
    }

    protected override Boolean ClickOther(HexagonController hex)
    {
        if(base.ClickOther(hex))
        {
            return true;
        }

        // A hex with a foreign army shows that army's properties. An own town, or any town in
        // debug mode, is selected along with its garrison.
        ArmyController army = Ability.GetOccupyingObject<ArmyController>(hex.gameObject);
        if (army != null && army.GetOwner() != CurrentPlayer())
        {
            ArmyPropertyWindow modal = ArmyPropertyWindow.Create(army);
            Modals.Open(modal);
            return true;
        }

        GameObjectController basedBy = hex.BasedBy;
        if (basedBy == null)
        {
            return false;
        }

        TownController town = basedBy.GetComponent<TownController>();
        if (town != null)
        {
            if ( (town.GetOwner() == _currentPlayer) || _game._debugMode)
            {
                SelectTown(town, true);
                return true;
            }
        }
        return false;
    }

    protected override void ClickSelectedUnit(HexagonController hex)
    {
        WorldHexagonController whex = hex.GetComponent<WorldHexagonController>();
        GameObjectController go = (whex) ? whex.BasedBy : null;
        TownController town = (go) ? go.GetComponent<TownController>() : null;
        // Clicking a town hex while the town panel is open only closes the panel.
        if (town && _townPanel.IsVisible())
        {
            _townPanel.Hide();
            return;
        }
        base.ClickSelectedUnit(hex);
    }

    override protected void ClickEnemyUnit(GameObjectController gOC)
    {
        ArmyController army = gOC.GetComponent<ArmyController>();
        if (army)
        {
            Modals.Open(ArmyPropertyWindow.Create(army));
        }
    }

    /// <summary>
    /// Builds the action-choice popup for a clicked hex, or returns null so Click uses its direct
    /// handling.
    /// </summary>
    private ModalWindow CreateMultiOptionsModal(WorldHexagonController hex,
        GameObjectController basedBy,
        ArmyController occupiedBy)
    {
        Boolean test = true;
        if (test)
        {
            // A repeat click on the hex already targeted gets no popup. So does a hex the selected
            // unit cannot enter.
            if (_selectedAbilityTarget == hex)
            {
                return null;
            }

            if (!hex.CanPassThrough(SelectedUnit(), true))
            {
                return null;
            }


            bool cancelIsVisible = false;

            List<Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>> items =
                new List<Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>>();

            ArmyController army = _selectedUnit as ArmyController;

            // A guard replaces the clicked occupant, and a town garrison then replaces it again. A
            // town without a garrison sets it to null.
            if (hex.GuardedBy)
            {
                occupiedBy = hex.GuardedBy;
            }

            TownController town = (basedBy)?basedBy.GetComponent<TownController>():null;
            if (town)
            {
                occupiedBy = town.GetArmy();
            }

            if (army)
            {
                // With moves left, the army can join a joinable occupant, attack a foreign one, or
                // walk into a town on another hex; each choice runs the selected ability on the
                // hex.
                if (army.Moves > 0)
                {
                    if (occupiedBy && army != occupiedBy)
                    {
                        if (occupiedBy.CanBeJoinedBy(army))
                        {
                            items.Add(new Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>
                                (ActionSelectionModal.ActionType.WALK, delegate ()
                            {
                                DoSelectedAbility(hex.gameObject);
                            }));
                        }
                        else if (army.GetOwner() != occupiedBy.GetOwner())
                        {
                            items.Add(new Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>
                                (ActionSelectionModal.ActionType.ATTACK, delegate ()
                            {
                                DoSelectedAbility(hex.gameObject);
                            }));
                        }
                    }
                    else if (town && town.Hex != army.Hex)
                    {
                        items.Add(new Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>
                            (ActionSelectionModal.ActionType.WALK, delegate ()
                        {
                            DoSelectedAbility(hex.gameObject);
                        }));
                    }

                }
                else
                {
                    // An army with no moves still forces the popup, so it can be dismissed.
                    cancelIsVisible |= test;
                }
            }

            if (occupiedBy)
            {
                bool canJoin = false;
                // Choosing an own occupant makes it the selection; choosing a foreign one clears
                // the path and shows its properties.
                if (occupiedBy.GetOwner() == CurrentPlayer())
                {
                    canJoin = _selectedUnit && !occupiedBy.CanBeJoinedBy(_selectedUnit);
                    items.Add(new Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>
                        (ActionSelectionModal.ActionType.SELECT_ARMY, delegate ()
                    {
                        SelectUnit(occupiedBy.gameObject);
                    }));
                }
                else
                {
                    items.Add(new Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>
                        (ActionSelectionModal.ActionType.SELECT_ARMY, delegate ()
                    {
                        DeselectPath();
                        Modals.Open(ArmyPropertyWindow.Create(occupiedBy));
                    }));
                }

                cancelIsVisible |= army && canJoin;
            }

            if (town && town.GetOwner() == CurrentPlayer())
            {
                items.Add(new Tuple<ActionSelectionModal.ActionType, UnityEngine.Events.UnityAction>
                    (ActionSelectionModal.ActionType.SELECT_TOWN, delegate ()
                {
                    SelectTown(town, true);
                }));
            }

            // A single option with no cancel gives no popup. For example, an army with moves that
            // clicks its own town, whose garrison can be joined, gets WALK, SELECT_ARMY and
            // SELECT_TOWN, so the popup opens.
            if (items.Count > 1 || cancelIsVisible)
            {
                // The popup is anchored on the building, else on the occupant, else on the hex
                // itself.
                Transform anchor = (basedBy) ? basedBy.transform
                    : (occupiedBy) ? occupiedBy.transform
                    : hex.transform;

                ActionSelectionModal modal = ActionSelectionModal.Create(anchor);

                foreach (var item in items)
                {
                    modal.AddItem(item.First, item.Second);
                }
                return modal;
            }
        }

        return null;
    }


    override protected void Click(HexagonController hex)
    {
        WorldHexagonController whex = hex.GetComponent<WorldHexagonController>();

        // Hexes hidden from the current player ignore clicks unless debug mode is on.
        if (!whex.IsVisible(CurrentPlayer()) && !_game._debugMode)
        {
            return;
        }

        GameObjectController basedBy = hex.BasedBy;
        ArmyController occupiedBy = (hex.OccupiedBy)? hex.OccupiedBy as ArmyController : null;
        ModalWindow preModal = CreateMultiOptionsModal(whex, basedBy, occupiedBy);
        if (preModal != null)
        {
            Modals.Open(preModal);
        }
        else if (basedBy != null)
        {
            TownController town = basedBy.GetComponent<TownController>();
            if (town && (town.GetOwner() == CurrentPlayer()) )
            {
                // With nothing selected, clicking an own town while its panel is open closes the
                // panel.
                if (!_selectedUnit && _townPanel.IsVisible())
                {
                    SelectTown(null, false);
                    return;
                }
                if (_selectedUnit)
                {
                    ArmyController army = _selectedUnit.GetComponent<ArmyController>();
                    // A selected army with no moves left that is not this town's garrison gives
                    // way to the town.
                    if (army.Moves < 1 && army != town.GetArmy())
                    {
                        SelectUnit(null);
                        SelectTown(town, true);
                        return;
                    }
                }
            }

            VisitablePlaceController vp = basedBy.GetComponent<VisitablePlaceController>();
            // Clicking a visitable place while the selected unit stands on it triggers the visit
            // instead of a move.
            if (vp != null && occupiedBy && occupiedBy == SelectedUnit())
            {
                vp.OnVisit(SelectedUnit());
                return;
            }
        }
        
        base.Click(hex);
    }

    public void WantToBattle(ArmyController attackers, ArmyController defenders,
        HexagonController retreatHex)
    {
        PlayerController playerDefends = defenders.GetOwner();
        PlayerController playerAttacks = attackers.GetOwner();

        attackers.OnBattleStart();
        defenders.OnBattleStart();

        // Any human side gets the interactive battle window; a human defender against a computer
        // attacker also sees their army panel.
        if (playerDefends.IsHuman()
            || playerAttacks.IsHuman())
        {
            if (playerDefends.IsHuman() && !playerAttacks.IsHuman())
            {
                _armyPanel.SetArmy(defenders);
                _armyPanel.Show();
            }
            BattleWindow modal = BattleWindow.Create(_game,
                attackers, defenders,
                retreatHex);
            Modals.Open(modal);
        }
        else
        {
            // Battles between two computer players are resolved out of sight, reported to the
            // game, and followed by a refresh.
            AutoResolveBattle(attackers, defenders);
            _game.OnBattleEnd(attackers, defenders);
            Refresh();
        }
    }

    override protected void ClickLong(GameObjectController gOC)
    {
        ArmyController selectedArmy = (_selectedUnit) ? _selectedUnit.GetComponent<ArmyController>() : null;
        ArmyController selectUnit = null;

        TownController town = gOC.GetComponent<TownController>();
        // Long-pressing an own town selects its garrison when an army is already selected, and
        // otherwise opens the town. For a foreign town, its garrison is inspected.
        if (town)
        {
            ArmyController garrisonedArmy = town.GetArmy();
            if (town.GetOwner() == CurrentPlayer() || _game._debugMode)
            {
                if (selectedArmy && garrisonedArmy)
                {
                    selectUnit = garrisonedArmy;
                }
                else
                {
                    SelectTown(town, true);
                }
            }
            else
            {
                selectUnit = garrisonedArmy;
            }
        }

        // If no garrison was picked, the pressed object's own ArmyController is used.
        if (selectUnit == null)
        {
            selectUnit = gOC.GetComponent<ArmyController>();
        }

        if (selectUnit)
        {
            if (selectUnit.GetOwner() == CurrentPlayer())
            {
                SelectUnit(selectUnit.gameObject);
            }
            else
            {
                ArmyPropertyWindow modal = ArmyPropertyWindow.Create(selectUnit);
                Modals.Open(modal);
            }
        }
        else
        {
            base.ClickLong(gOC);
        }
    }

    override public void SelectUnit(GameObject selection, Boolean moveCamera = false)
    {
        // The previously selected army has ActivateAll called before the selection changes.
        if(_selectedUnit)
        {
            ArmyController oldArmy = _selectedUnit.GetComponent<ArmyController>();
            oldArmy.ActivateAll();
        }

        base.SelectUnit(selection, moveCamera);

        Boolean hasValidArmy = IsArmyValid(_selectedUnit, CurrentPlayer());
        if (hasValidArmy)
        {
            _armyPanel.Show();
        }
        else
        {
            _armyPanel.Hide();
        }

        // The panel is filled only for humans, while IsArmyValid also accepts any owner in debug
        // mode.
        if (hasValidArmy && CurrentPlayer().IsHuman())
        {
            ArmyController army = _selectedUnit.gameObject.GetComponent<ArmyController>();
            _armyPanel.SetArmy(army);
        }

        _armySelectionCursor.SetActive(hasValidArmy);
        // The cursor becomes a child of the selected army at its origin, or is parked under the
        // playground while hidden.
        _armySelectionCursor.transform.SetParent(
            (hasValidArmy) ? _selectedUnit.transform : _playground.transform);
        _armySelectionCursor.transform.localPosition = Vector3.zero;

        if (moveCamera)
        {
            MoveCamera(_selectedUnit);
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////
    public Boolean IsTownSelected()
    {
        return _townPanel.IsVisible();
    }

    public void ShowTownSpells()
    {
        if (_townPanel.IsVisible())
        {
            _townPanel.OnShowSpells();
        }
    }

    public void ShowTownUnits()
    {
        if (_townPanel.IsVisible())
        {
            _townPanel.OnShowUnits();
        }
    }

    public void SelectTown(TownController town, bool selectGarrisonArmy)
    {
        // With selectGarrisonArmy set, the selection becomes the garrison, or is cleared when the
        // town has none.
        if (town!=null && selectGarrisonArmy)
        {
            ArmyController army = town.GetArmy();
            SelectUnit( (army!=null)? army.gameObject : null);
        }

        if (town == null)
        {
            _townPanel.Hide();
            return;
        }

        _townPanel.SetTown(town);
        _townPanel.Show();
        // The town panel takes the place of the kingdom panel.
        _kingdomPanel.Hide();

        if (CurrentPlayer().IsHuman())
        {
            // The camera pans to the town only for human players.
            _camera.Move(town.transform.position);
        }
    }
    /////////////////////////////////////////////////////////////////

    static UnitStats FindTarget(ArmyController army)
    {
        // Picks the living unit with the fewest lives and returns null if none lives. On a tie the
        // lowest slot wins, because only a strictly smaller value replaces the current pick.
        UnitStats result = null;

        for(int i=0; i<ArmyController.MaxUnitCount; ++i)
        {
            UnitStats unit = army.GetUnit(i);

            if (unit==null || unit.IsDead())
                continue;

            if(result==null || result.GetLives()>unit.GetLives())
            {
                result = unit;
            }
        }
        return result;
    }

    static string GetUnits(ArmyController army)
    {
        // Joins the names of all occupied slots, dead units included, with no separator.
        string result = string.Empty;

        for (int i = 0; i < ArmyController.MaxUnitCount; ++i)
        {
            UnitStats unit = army.GetUnit(i);

            if (unit != null)
            {
                result += unit.Name;
            }
        }
        return result;
    }

    static int GetGateHitpoints(TownController town)
    {
        // Returns the gate's maximum lives for the town's fortification. It returns 0 when there
        // is no town or no gate stats, which turns off the gate rules in AutoResolveBattle.
        if(town != null)
        {
            string fortificationType = town.GetFortificationType();
            UnitStats gate = ConfigStatsProvider.GetFortification(fortificationType, "Gate");
            if(gate != null)
            {
                return gate.GetMaxLives();
            }
        }
        return 0;
    }

    /// <summary>
    /// Both armies trade turns until one is dead, with no user interface. grpActing is the side
    /// acting this pass and grpOther is the side taking damage. They swap after each pass, so the
    /// defender acts first and the attacker acts on odd passes.
    /// </summary>
    public static void AutoResolveBattle(ArmyController grpAttacker,
        ArmyController grpDefender)
    {

        ArmyController grpActing = grpDefender;
        ArmyController grpOther = grpAttacker;

        // Gate hitpoints exist only in this local and start full in each auto-battle.
        int gateHP = GetGateHitpoints(grpDefender.GetTown());

        int count = 0;
        while (!grpDefender.IsDead()
            && !grpAttacker.IsDead())
        {
            PlayerController pl = grpActing.GetOwner();

            // Cast spells
            UnitStats enemy = FindTarget(grpOther);
            DamageSpellAbility damageSpell = null;

            // The spell target is the weakest living enemy, chosen before casting. The loop keeps
            // the last damage spell in the list that CanCastSpell allows, and it is cast at most
            // once per pass for NumOfHits times its damage.
            pl.ResetCastedThisTurn();

            foreach (MagicAbility ab in pl.GetSpells())
            {
                DamageSpellAbility spell = ab as DamageSpellAbility;
                if (spell == null
                    || !pl.CanCastSpell(spell.ManaCost))
                {
                    continue;
                }
                damageSpell = spell;
            }

            if (damageSpell != null && enemy != null)
            {
                pl.CastSpell(damageSpell.ManaCost);
                int dmg = damageSpell.CalcDamage(pl, enemy);
                enemy.Damage(damageSpell.NumOfHits() * dmg);
            }


            // Attack
            int numRanged = 0;
            for (int i=0; i<ArmyController.MaxUnitCount; ++i)
            {
                UnitStats unit = grpActing.GetUnit(i);

                if (unit == null || unit.IsDead())
                    continue;

                AttackAbility attackAbility = unit.MainAttackAbility;

                // Melee units sit out passes 0 and 1, so each side's first exchange is ranged
                // only.
                if (!attackAbility.IsRanged() && count<2)
                    continue;

                float rangedFactor = 1f;
                // While the gate stands, the attacker's units hit the gate for their attack minus
                // 5, at least 1: an attack of 8 removes 3 and an attack of 4 removes 1. Once
                // gateHP reaches 0, the rest of the pass hits troops.
                if (gateHP>0 && grpActing == grpAttacker)
                {
                    int attack = Mathf.Max(
                        attackAbility.GetAttack(new AttackContext(unit, null, null, false)) - 5,
                        1);
                    gateHP -= attack;
                }
                else
                {
                    // Behind a standing gate, only the defender's ranged units fire. numRanged is
                    // checked before it is incremented, so the fourth and later ranged units deal
                    // half damage.
                    if (gateHP > 0 && grpActing == grpDefender)
                    {
                        if (!attackAbility.IsRanged())
                            continue;

                        if (numRanged>2)
                            rangedFactor = 0.5f;

                        ++numRanged;
                    }

                    // Each unit picks its target again, so damage moves to the next weakest unit
                    // once one dies.
                    UnitStats target = FindTarget(grpOther);
                    if (target == null)
                        continue;

                    // The scaled damage is truncated toward zero: 7 at a factor of 0.5 becomes 3.
                    int damage = (int)(((attackAbility != null)
                        ? rangedFactor*attackAbility.GetAttackDamage(new AttackContext(unit, target, null, false))
                        : 0));

                    target.Damage(damage);
                }
            }
            // Swapping sides and counting the pass lifts the melee restriction from pass 2 onward.
            UnityHelper.Swap(ref grpActing, ref grpOther);
            ++count;
        }
    }


    public override void OnRotation(float value)
    {
        // Camera rotation and zoom are ignored while a blocking modal is open.
        if (!Modals.IsThereBlockingModal())
        {
            base.OnRotation(value);
        }
    }

    public override void OnZoom(float value)
    {
        if (!Modals.IsThereBlockingModal())
        {
            base.OnZoom(value);
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();
    }

    public override void OnChangeResolution(Vector2 resolution)
    {
        base.OnChangeResolution(resolution);

        RectTransform rect = null;

        // The game menu and town panel are stretched to the full resolution; the army panel
        // resizes itself.
        rect = _gameMenu.GetComponent<RectTransform>();
        rect.sizeDelta = resolution;

        rect = _townPanel.GetComponent<RectTransform>();
        rect.sizeDelta = resolution;

        _armyPanel.OnChangeResolution(resolution);
    }
}

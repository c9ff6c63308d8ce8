/*
 * Runs the in-game tutorial by watching game state and queueing TutorialModal step sequences.
 * Create attaches it to the game object and registers it as a game listener. OnNewGame finds the
 * human and computer players and fires the triggers of the hero's starting hex. Update checks
 * world triggers on the world map and battle triggers otherwise, and only on a human player's
 * turn; the listener callbacks cover battle turn starts and returns from battle. Each hint is
 * guarded by its own flag, so it is shown once, and the end-turn hint is limited by a counter.
 */
using UnityEngine;
using Tutorial;
using Modal;

public class TutorialController : MonoBehaviour, ITutorialListener
{
    private GameController _game;

    private HumanPlayer _humanPlayer;
    private ComputerPlayer _computerPlayer;

    /// <summary>
    /// Each flag is set when its hint is opened or queued, so that hint never repeats for this
    /// controller.
    /// </summary>
    private bool _shownHintBattle = false;
    private bool _shownHintRanged = false;
    private bool _shownHintAbilities = false;
    private bool _shownHintHero = false;
    private bool _shownHintJoining = false;
    private bool _shownHintDomains = false;
    private bool _shownHintAfterBattle = false;
    private bool _townPanelOpened = false;

    /// <summary>
    /// The number of end-turn reminders still allowed. _movementModalLastDay limits them to one per
    /// round and starts at -1, so the first round qualifies.
    /// </summary>
    private int _movementModals = 1;
    private int _movementModalLastDay = -1;

    public static TutorialController Create(GameController game)
    {
        TutorialController tutorialController = game.gameObject.AddComponent <TutorialController>();
        tutorialController._game = game;
        tutorialController._game.AddListener(tutorialController);
        return tutorialController;
    }

    public void OnNewGame()
    {
        // Independents are skipped. With several non-independent computer players, the last one in
        // the list is kept.
        foreach (PlayerController player in _game._players)
        {
            if (player.IsHuman() == true)
            {
                _humanPlayer = player as HumanPlayer;
                _humanPlayer.AddListener(this);
            }
            else if (player.IsIndependents() == false)
            {
                _computerPlayer = player as ComputerPlayer;
            }
        }
        ArmyController heroArmy = _humanPlayer.GetHeroArmy();
        if (heroArmy == null)
        {
            // Without a hero army, the first army under _armies is used.
            heroArmy = _humanPlayer._armies.GetChild(0).GetComponent<ArmyController>();
        }
        WorldHexagonController hex = heroArmy.Hex as WorldHexagonController;
        // Runs the move triggers of the starting hex as if the army had just arrived there.
        hex.CheckTriggersOnMove(heroArmy);
    }

    public void OnNewBattleTurn()
    {
        if (_shownHintBattle == true)
        {
            return;
        }
        BattleUnitController activeUnit = null;
        // Focuses the first hero among the battle units, or the first unit if there is no hero.
        foreach (Transform ch in _humanPlayer._battleUnits)
        {
            BattleUnitController unit = ch.GetComponent<BattleUnitController>();
            if (activeUnit == null)
            {
                activeUnit = unit;
            }
            if (unit.GetUnitStats().GetUnitType() == UnitStats.Type.HERO)
            {
                activeUnit = unit;
                break;
            }
        }
        TutorialModal guide = TutorialModal.Create();
        guide.AddTarget(new FocusProperties(activeUnit.Hex, Localization.Get("$TUTORIAL_HINT_BATTLE_START")));
        // The pointer is offset (210, -150) from the top-left anchor (0, 1). Clicking it opens the
        // spellbook through the callback before the modal closes.
        FocusProperties spellBookButton = FocusTargetUiElement.CreateProps(Localization.Get("$TUTORIAL_HINT_BATTLE_MAGIC"), new Vector2(210, -150), new Vector2(0f, 1f));
        spellBookButton._callback = () =>
        {
            _game._battleUI.OpenSpellbook();
        };
        guide.AddTarget(spellBookButton);
        // Battle hints open at once through Modals, while world hints are handed to the player
        // with AddEvent.
        Modals.Open(guide);
        _shownHintBattle = true;
    }

    public void OnReturnFromBattle()
    {
        if (_shownHintAfterBattle == true)
        {
            return;
        }
        // With no armies there is nothing to focus, and the flag stays unset, so the hint can
        // still appear after a later battle.
        if (_humanPlayer._armies.childCount == 0)
        {
            return;
        }
        ArmyController heroArmy = _humanPlayer.GetHeroArmy();
        if (heroArmy == null)
        {
            heroArmy = _humanPlayer._armies.GetChild(0).GetComponent<ArmyController>();
        }
        TutorialModal guide = TutorialModal.Create();
        guide.AddTarget(new FocusProperties(heroArmy.Hex, Localization.Get("$TUTORIAL_HINT_AFTER_BATTLE")));
        _humanPlayer.AddEvent(guide);
        _shownHintAfterBattle = true;
    }

    private void CheckWorldTriggers(HumanPlayer player)
    {
        if (player._armies.childCount == 0)
        {
            return;
        }
        ArmyController heroArmy = player.GetHeroArmy();
        if (heroArmy == null)
        {
            heroArmy = player._armies.GetChild(0).GetComponent<ArmyController>();
        }
        PlayerController independents = _game._players._independents;
        // Shown when reminders remain, none was shown this round, the hero army is out of moves
        // and no modal is open. With the starting count of 1, the first round the hero runs out of
        // moves shows it and the count drops to 0.
        if (_movementModals > 0 && _game._worldUI.GetRound() != _movementModalLastDay && heroArmy.Moves <= 0 && !Modals.IsThereAnyModal())
        {
            TutorialModal guide = TutorialModal.Create();
            // The pointer is anchored bottom-right (1, 0) and offset 190 left and 150 up. Clicking
            // it ends the turn through the callback.
            FocusProperties button = FocusTargetUiElement.CreateProps(Localization.Get ("$TUTORIAL_HINT_END_TURN", null), new Vector2(-190, 150), new Vector2(1f, 0f));
            button._callback = () =>
            {
                _game._worldUI.OnEndTurn();
            };
            guide.AddTarget(button);
            _humanPlayer.AddEvent(guide);
            _movementModals --;
            _movementModalLastDay = _game._worldUI.GetRound();
        }
        // The flag latches once any town is selected. The joining hints wait until the town panel
        // is closed again and a unit is selected, and if no unit is selected they are retried on
        // later frames.
        _townPanelOpened |= _game._worldUI.IsTownSelected();
        if (_shownHintJoining == false && _townPanelOpened == true && _game._worldUI.IsTownSelected() == false)
        {
            MovingUnitController selectedUnit = _game._worldUI.SelectedUnit();
            if (selectedUnit != null)
            {
                TutorialModal guide = TutorialModal.Create();
                guide.AddTarget(new FocusProperties(selectedUnit.Hex, Localization.Get("$TUTORIAL_HINT_JOIN_ARMIES")));
                guide.AddTarget(new FocusProperties(selectedUnit.Hex, Localization.Get("$TUTORIAL_HINT_SPLIT_ARMIES")));
                guide.AddTarget(new FocusProperties(selectedUnit.Hex, Localization.Get("$TUTORIAL_HINT_START_EXPAND")));
                _humanPlayer.AddEvent(guide);
                _shownHintJoining = true;
            }
        }
        if (_shownHintDomains == false)
        {
            // Only the first army found on a hex whose domain belongs to the computer opponent
            // triggers the hint; break stops the scan there.
            foreach (Transform ch in player._armies)
            {
                ArmyController army = ch.GetComponent<ArmyController>();
                WorldHexagonController hex = army.Hex as WorldHexagonController;
                if (hex && hex.GetDomainOwner() == this._computerPlayer)
                {
                    TutorialModal guide = TutorialModal.Create();
                    guide.AddTarget(new FocusProperties (hex, Localization.Get("$TUTORIAL_HINT_ENEMY_DOMAIN")));
                    _humanPlayer.AddEvent(guide);
                    _shownHintDomains = true;
                    break;
                }
            }
        }
    }

    private void CheckBattleTriggers(HumanPlayer player)
    {
        // Battle hints apply only when the current UI is the battle UI and the selected unit
        // belongs to the human whose turn it is.
        BattleUIController battleUI = _game._ui as BattleUIController;
        if (battleUI != null)
        {
            BattleUnitController selectedUnit = battleUI.SelectedUnit() as BattleUnitController;
            if (selectedUnit != null && selectedUnit.GetOwner() == player)
            {
                bool isRanged = selectedUnit.GetUnitStats().MainAttackAbility.IsRanged();
                bool isHero = selectedUnit.GetUnitStats().GetUnitType() == UnitStats.Type.HERO;
                // The three conditions exclude one another: a ranged non-hero, a hero, and a
                // non-ranged non-hero, where ranged means the main attack ability's range is above
                // 1.
                if (_shownHintRanged == false && isHero == false && isRanged == true)
                {
                    TutorialModal guide = TutorialModal.Create();
                    guide.AddTarget(new FocusProperties(selectedUnit.Hex, Localization.Get("$TUTORIAL_HINT_BATTLE_RANGED")));
                    Modals.Open(guide);
                    _shownHintRanged = true;
                }
                if (_shownHintHero == false && isHero == true)
                {
                    TutorialModal guide = TutorialModal.Create();
                    guide.AddTarget(new FocusProperties(selectedUnit.Hex, Localization.Get("$TUTORIAL_HINT_BATTLE_HERO")));
                    Modals.Open(guide);
                    _shownHintHero = true;
                }
                if (_shownHintAbilities == false && isHero == false && isRanged == false)
                {
                    TutorialModal guide = TutorialModal.Create();
                    // Built from the hex alone, with the text and target set by hand, so
                    // UnrollFocusTarget makes an info step.
                    FocusProperties info = new FocusProperties(selectedUnit.Hex);
                    info._attributes["text"] = Localization.Get("$TUTORIAL_HINT_BATTLE_ABILITIES");
                    info._attributes["target"] = "info";
                    guide.AddTarget(info);
                    Modals.Open(guide);
                    _shownHintAbilities = true;
                }
            }
        }
    }

    public void Update()
    {
        // On a computer player's turn no trigger is checked.
        HumanPlayer player = _game._ui.CurrentPlayer() as HumanPlayer;
        if (player == null)
        {
            return;
        }
        // Any UI other than the world UI is treated as battle.
        if (_game._ui == _game._worldUI)
        {
            CheckWorldTriggers(player);
        }
        else
        {
            CheckBattleTriggers(player);
        }
    }
}

/*
 * Runs the battle screen. StartBattle registers the defender and then the attacker as participants
 * and places their units. Activate then starts the first turn with the defender, and turns rotate
 * through the participant list via NextPlayer. Each frame, while no action runs, Update ends the
 * battle once a side has no living units; otherwise it lets the current player's BattleThink
 * decide whether to end the turn. Selecting a unit moves the selection cursor, updates the unit
 * panel and raises OnUnitSelection. Ability selection sends magic either to the unit panel or to
 * the spell panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BattleUIController : GameUIController
{
	public delegate void UnitSelection(BattleUnitController selection);
	public static event UnitSelection OnUnitSelection;

	/// <summary>
	/// Raises the static selection event only when at least one handler is attached, so a null
	/// selection is passed on as well.
	/// </summary>
	public static void EventOnUnitSelection(BattleUnitController selection)
	{
		if (OnUnitSelection != null)
			OnUnitSelection(selection);
	}

	/// <summary>
	/// One side of the battle. _canCast is true only when the army's owner also owns the domain of
	/// the defender's hex.
	/// </summary>
	private struct BattleParticipant
	{
		public PlayerController _player;
		public ArmyController _army;
		public bool _canCast;
	}

	/// <summary>
	/// Index 0 holds the defender and index 1 the attacker, in the order StartBattle adds them.
	/// InvokeEndBattle, AutoFinish and Update read both indexes directly, so they expect two
	/// entries.
	/// </summary>
	List<BattleParticipant> _participants = new List<BattleParticipant>();

	private SpellBookController _spellBook;
	private UnitPanelController _unitPanel;
	private SpellPanelController _spellPanel;
	private BattleResourcesPanel _resourcesPanel;
	private Transform _headlines;

	public Animator _endTurnAnimator;
	public GameObject _selectionCursor;

	public AttackPreviewInfo _attackPreview;

	private void Awake()
	{
		_unitPanel = transform.Find("unitPanel").GetComponent<UnitPanelController>();
		_spellBook = transform.Find("spellBook").GetComponent<SpellBookController>();
		_spellPanel = transform.Find("spellPanel").GetComponent<SpellPanelController>();
		_resourcesPanel = transform.Find("resourcesPanel").GetComponent<BattleResourcesPanel>();
		_headlines = transform.Find("headlines");
	}

	public override PlayerController FirstPlayer()
	{
		// The first participant is the defender, so the defender opens every battle.
		return _participants.Count > 0 ? _participants[0]._player : null;
	}

	public override PlayerController NextPlayer()
	{
		if(_participants.Count == 0)
			return null;
		
		// Searches backwards for the current player and steps to the next entry, wrapping with the
		// modulo. With two participants and the current player at index 1, the result is (1 + 1) %
		// 2 = 0. If the current player is not a participant, the loop ends at -1 and the first
		// player is returned.
		int ind = _participants.Count - 1;
		for(; ind >= 0; --ind)
		{
			if(_participants[ind]._player == CurrentPlayer())
				break;
		}

		return ind >= 0 ? _participants[(ind + 1) % _participants.Count]._player : FirstPlayer();
	}

	public ArmyController FindPlayerArmy(PlayerController player)
	{
		// For a struct list, List.Find returns a default value when nothing matches, so an unknown
		// player yields a null army instead of an exception.
		return _participants.Find((x) => x._player == player)._army;
	}

	public void OpenSpellbook()
	{
		_spellBook.Show();
	}

	public override void Activate()
	{
		base.Activate();

		// Clears any selection left over before the round counter and current player are reset.
		SelectUnit(null);

		_roundNumber = 1;
		_currentPlayer = null;

		SetPlayer(FirstPlayer());

		// NewTurn receives whatever _currentPlayer holds after SetPlayer, so SetPlayer must run
		// first.
		NewTurn(_currentPlayer);

		_camera.Initialize(false, false);
		_camera.ZoomIn();
	}

	/// <summary>
	/// Holds the selection across HideUserInterface and ShowUserInterface. It is cleared after each
	/// restore so that a stale unit is not reselected later.
	/// </summary>
	private MovingUnitController _storedSelection = null;
	public override void ShowUserInterface()
	{
		if(_storedSelection)
			SelectUnit(_storedSelection.gameObject);
		_storedSelection = null;

		_resourcesPanel.Show();

		base.ShowUserInterface();
	}

	public override void HideUserInterface()
	{
		_storedSelection = _selectedUnit;

		// Deselecting also hides the unit panel and raises the selection event with null.
		SelectUnit(null);

		_resourcesPanel.Hide();

		base.HideUserInterface();
	}

	private void CreateHeadline(PlayerController player)
	{
		GameObject headlinePrefab = UnityHelper.CreatePrefab("gui/titles/battleHeadlinePrefab", _headlines);
		headlinePrefab.transform.localPosition = Vector3.zero;
		headlinePrefab.transform.localScale = Vector3.one;

		Titles.Message title = headlinePrefab.GetComponent<Titles.Message>();
		title.Load(Localization.Get("$GUI_BATTLE_PLAYER_TURN", player), null, null);

		Destroy(headlinePrefab, 2); /* magic number duration of headline animation */
	}

	/// <summary>
	/// Colours every participant's unit cursors: green for the player whose turn it is and red for
	/// everyone else.
	/// </summary>
	private void UpdateCursors(PlayerController player)
	{
		foreach(BattleParticipant participant in _participants)
		{
			Color color = player == participant._player ? Config.Colors.Green : Config.Colors.Red;

			foreach(Transform unit in participant._player._battleUnits)
			{
				BattleUnitController battleUnit = unit.GetComponent<BattleUnitController>();
				battleUnit.SetCursorColor(color);
			}
		}
	}
	
	public override void NewTurn(PlayerController newPlayer)
	{
		base.NewTurn(newPlayer);

		// Every player in the game is told about the new turn, not only the two participants.
		foreach(PlayerController player in _game.Players)
			player.NewBattleTurn(newPlayer);

		if(CurrentPlayer().IsHuman())
		{
			_spellPanel.Show();
			ShowUserInterface();

			// Cursor recolouring happens only on a human player's turn in multiplayer games.
			if(GameConfiguration.IsMultiPlayer())
				UpdateCursors(newPlayer);
		}

		// The turn headline appears for every player, AI turns included.
		CreateHeadline(newPlayer);
	}

	public override void NewRound()
	{
		base.NewRound();

		// Unlike NewTurn, only participants are told about the new round.
		foreach(BattleParticipant participant in _participants)
			participant._player.NewBattleRound();
	}

	public override void SelectUnit(GameObject selection, bool moveCamera = false)
	{
		base.SelectUnit(selection, moveCamera);
		
		_selectionCursor.gameObject.SetActive(_selectedUnit != null);
		// With no selection, the cursor is parked under the playground instead of staying on a
		// unit that was deselected. Its zero local position puts it at the parent's origin.
		_selectionCursor.transform.SetParent(_selectedUnit ? _selectedUnit.transform : _playground.transform);
		_selectionCursor.transform.localPosition = Vector3.zero;

		BattleUnitController battleUnit = _selectedUnit ? _selectedUnit.GetComponent<BattleUnitController>() : null;
		// Details for enemy or AI units are shown only in debug mode.
		if(battleUnit && (battleUnit.GetOwner().IsHuman() || _game._debugMode))
		{
			_unitPanel.SetUnit(battleUnit, this);
			_unitPanel.Show();
		}
		else
			_unitPanel.Hide();

		EventOnUnitSelection(battleUnit);
	}

	protected override void SelectAbility(Ability ability)
	{
		base.SelectAbility(ability);

		MagicAbility magic = ability as MagicAbility;

		// A magic or unit ability with a selected unit goes to the unit panel. Magic without a
		// selection goes to the spell panel. Any other case clears both panels; for example, a
		// unit ability with nothing selected sets neither.
		bool unitMagic = (magic != null || ability is UnitAbility) && _selectedUnit != null;
		bool spellBookMagic = magic != null && !unitMagic;

		_spellPanel.SelectAbility(spellBookMagic ? magic : null);
		_unitPanel.SelectAbility(unitMagic ? ability : null);
	}
	
	public override void SelectAbilityTarget(HexagonController target)
	{
		BattleUnitController thisUnit = _selectedUnit as BattleUnitController;
		BattleUnitController thatUnit = target ? target.OccupiedBy as BattleUnitController : null;
		// The action is refused only when the target hex holds a battle unit and the selected unit
		// can no longer attack. Other targets fall through to the base handling.
		if(thisUnit && thatUnit && !thisUnit.CanAttack())
		{
			PlayerController owner = thisUnit.GetOwner();
			if(owner.IsHuman())
				TitleManager.CreateMessage(Localization.Get("$GUI_BATTLE_UNIT_UNABLE_MOVE", thisUnit.GetUnitStats()));
		}
		else
			base.SelectAbilityTarget(target);
	}
	
	protected override void ActionFinished(ActionContext ac)
	{
		base.ActionFinished(ac);

		ActionContext theCurrentActionContext = CurrentActionContext();
		// An action counts as global when no enclosing action context exists or that context has
		// no completion callback. Only then are selection and end-turn hints updated.
		bool globalAction = theCurrentActionContext == null || theCurrentActionContext.onFinished == null;

		if(_selectedUnit && globalAction)
		{
			BattleUnitController battleUnit = _selectedUnit.GetComponent<BattleUnitController>();

			/* deselect unit if it's out of moves */
			if(battleUnit.GetActionPoints(0) == 0)
				SelectUnit(null);
		}

		// When the end-turn button is shown and no living unit of the human player still has
		// action points and more than one move, the button starts pulsing. For example, units left
		// at zero points or with Moves of 1 trigger it.
		if(globalAction && CurrentPlayer().IsHuman() && _endTurnAnimator.GetCurrentAnimatorStateInfo(0).IsName("Shown"))
		{
			bool atLeastOneUnitMoves = false;
			foreach(Transform unit in CurrentPlayer()._battleUnits)
			{
				BattleUnitController battleUnit = unit.GetComponent<BattleUnitController>();
				if(battleUnit.IsDead())
					continue;

				if(battleUnit.GetActionPoints(0) > 0 && battleUnit.Moves > 1) {
					atLeastOneUnitMoves = true;
					break;
				}
			}
			if (!atLeastOneUnitMoves)
				_endTurnAnimator.SetTrigger("StartPulsing");
		}
	}

	public override void EndTurn()
	{
		if(_endTurnAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pulsing"))
			_endTurnAnimator.SetTrigger("StopPulsing");

		// The next player is found before base.EndTurn runs. This lets the UI be hidden ahead of
		// an AI turn, while CurrentPlayer below still names the player whose turn is ending.
		PlayerController newPlayer = NextPlayer();
		if(!newPlayer.IsHuman())
		{
			_spellPanel.Hide();
			HideUserInterface();
		}

		foreach(PlayerController player in _game.Players)
			player.EndBattleTurn(CurrentPlayer());

		base.EndTurn();
	}

	public void EndTurnSimple() {
		EndTurn();
	}

	public void ShowUnitExtendedInfo(UnitStats unit)
	{
		// Fortification units open no stats window; a null unit is not filtered here.
		if (unit != null && unit.GetUnitType() == UnitStats.Type.FORTIFICATION)
			return;

	 	Modals.Open(UnitStatsWindow.Create(unit));
	}
	
	protected override void ClickLong(GameObjectController gOC)
	{
		BattleUnitController battleUnit = gOC.GetComponent<BattleUnitController>();
		if(battleUnit)
		{
			ShowUnitExtendedInfo(battleUnit.GetUnitStats());
		}
	}

	protected override void ClickEnemyUnit(GameObjectController gOC)
	{
		BattleUnitController enemy = gOC.GetComponent<BattleUnitController>();
		if(enemy) {
			Modals.Open(UnitHintModal.Create(enemy));
		}
	}

	protected override bool IsValidRaycastTarget(GameObjectController gOC) {
		BattleUnitController battleUnit = gOC as BattleUnitController;
		// While a unit is selected, non-static battle units that are out of action points cannot
		// be hit by raycasts; static objects stay valid.
		if(_selectedUnit && battleUnit && !battleUnit.IsStaticObject() && battleUnit.GetActionPoints(0) < 1)
			return false;

		return true;
	}

	private void PlaceArmy(int x, int y, ArmyController army, bool turnOver)
	{
		// Six placement offsets relative to the army's anchor hex, used by army slot index.
		int2[] positions = new int2[]{
			new int2(-2, 0),
			new int2(-1, -1),
			new int2(0, 0),
			new int2( 0, -2),
			new int2( 2, -1),
			new int2( 2, 0)
		};
	
		int slot = 0;
		List<ArmyController.ArmyUnit> units = army.GetUnits();
		foreach(ArmyController.ArmyUnit desc in units)
		{
			if(desc != null)
			{
				int2 offset = positions[slot];
				// The army's slot advances for empty entries too, so each unit keeps the offset of
				// its slot. For the turned-over defender the y offset is mirrored; slot 3 (0, -2)
				// lands at (7, 17) for the defender and at (7, 3) for the attacker.
				offset.y *= turnOver ? -1 : 1;
				
				BattleUnitController unit = BattleUnitController.CreateNew(desc._desc, _playground.GetHex(x + offset.x, y + offset.y), army.GetOwner());
				// The defender, placed near the top of the map, faces forward and the attacker
				// faces back, so the two armies face each other.
				unit.TurnToDirection(turnOver ? Vector3.forward : Vector3.back);
			}
			++slot;
		}
	}

	private void AddParticipant(ArmyController army, PlayerController domainOwner)
	{
		BattleParticipant participant;

		participant = new BattleParticipant();

		participant._army = army;
		participant._player = army.GetOwner();
		participant._canCast = participant._player == domainOwner;

		_participants.Add(participant);
	}

	public void StartBattle(ArmyController grpAttacker, ArmyController grpDefender)
	{
		WorldHexagonController defHex = grpDefender.Hex != null ? grpDefender.Hex.GetComponent<WorldHexagonController>() : null;
		// The domain owner is read from the defender's world hex. It decides which side may cast
		// freely, and it stays null when the defender has no hex.
		PlayerController domainOwner = defHex ? defHex.GetDomainOwner() : null;
		
		// Adding the defender first makes it index 0 and so the first player.
		AddParticipant(grpDefender, domainOwner);
		AddParticipant(grpAttacker, domainOwner);

		PlaceArmy(7, 15, grpDefender, true);
		PlaceArmy(7, 5, grpAttacker, false);

		foreach(BattleParticipant p in _participants)
		{
			p._player.OnBattleStart();
		}

		_camera.SetPosition(BattleMapController.MapCenter);

		// Re-arms the win check in Update for this battle.
		_battleEnded = false;
	}

	private void InvokeEndBattle()
	{
 		/* NOTE: second parameter must be an opponent of PlayerController setter "*BattleWon" */
		_game.EndBattle(_participants[1]._army, _participants[0]._army);
	}

	/// <summary>
	/// Marking the battle as ended stops Update from calling EndBattle again. The world-side end is
	/// delayed by one second through Invoke by method name, so renaming InvokeEndBattle would
	/// silently break it.
	/// </summary>
	private void EndBattle()
	{
		SelectUnit(null);

		_game._inputController.SetUIController(null);
		_battleEnded = true;

		_camera.ZoomOut();

		Invoke("InvokeEndBattle", 1);
	}

	public void Clear()
	{
		foreach(BattleParticipant p in _participants)
		{
			p._player.OnBattleEnd();
		}
		_participants.Clear();
	}

	/// <summary>
	/// Ignored while an action is still running. On confirmation, EndBattle schedules the delayed
	/// InvokeEndBattle while the auto-resolution runs at once, with the attacker's army first and
	/// the defender's second.
	/// </summary>
	public void AutoFinish() 
	{
		if(IsActionInProgress())
			return;

		Modals.Open(YesNoWindow.Create(Localization.Get("$GUI_MODAL_AUTO_RESOLVE_QUESTION"), () =>
		{
			EndBattle();
			WorldUIController.AutoResolveBattle(_participants[1]._army, _participants[0]._army);
		}, null));
	}

	/// <summary>
	/// A player with no spells is refused outright. A participant outside its domain is refused
	/// only when it also has no living hero in the battle. Messages are shown to human players
	/// only.
	/// </summary>
	public bool CanCast(PlayerController player)
	{
		if(!player.HasAnySpell()) {
			if(player.IsHuman())
				TitleManager.CreateMessage(Localization.Get("$NEWS_CAST_NO_SPELLS"), player);
			
			return false;
		}

		/* outside army */
		foreach(var p in _participants)
		{
			if(p._player == player && !p._canCast && player.NoAliveHeroInBattle())
			{
				if(player.IsHuman())
					TitleManager.CreateMessage(Localization.Get("$NEWS_CAST_OUTSIDE_DOMAIN"), player);
				return false;
			}
		}

		return true;
	}

	public override void HighlightNothing()
	{
		_attackPreview.Hide();
		base.HighlightNothing();
	}
	
	private bool _battleEnded = false;

	public override void OnGUI() 
	{
		base.OnGUI();
	}

	public override void Update()
	{
		base.Update();

		if(IsActionInProgress() || _battleEnded)
			return;

		// Any participant left without living battle units ends the battle, checked before the AI
		// gets a turn.
		if(_participants.Any((p) => p._player.NoAliveBattleUnits()))
		{
			EndBattle();
			return;
		}

		bool endTurn = false;
		if(CurrentPlayer() && !_game._debugMode)
		{
			// In debug mode no player thinks, so turns end only by hand. BattleThink receives both
			// players in participant order and returns whether the turn should end.
			endTurn = CurrentPlayer().BattleThink(this, new List<PlayerController>{ _participants[0]._player, _participants[1]._player });
		}
		
		if(endTurn)
			EndTurn();
	}

	public override void OnChangeResolution(Vector2 resolution)
	{
		base.OnChangeResolution(resolution);
		// Stretches the spell panel to the full screen resolution.
		_spellPanel.GetComponent<RectTransform>().sizeDelta = resolution;
	}
}

/*
 * Holds one side of the game: its gold, mana, spell book and pending hero, plus the world objects
 * it owns, which are kept as children of the _towns, _mines, _armies, _places, _battleUnits and
 * _fortification transforms so that counts, income and liveness all come from walking those
 * children. World rounds go through NewWorldRound (income, mana refill, weekly production,
 * resurrection countdown, exile counter) and NewWorldTurn (exile and resurrection checks), while
 * battle phases are forwarded to every battle unit of this side. ToBattle hides the world
 * containers and ToMap shows them again and destroys the battle leftovers. Serialize and
 * Deserialize write and read a "player" element with the owned objects nested inside it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.Linq;

public class PlayerController : MonoBehaviour, IAnnotationParser
{
    public enum PlayerType { Independents, Human, Computer, TutorialComputer };

    /// <summary>
    /// Holds a dead hero waiting to come back and is null when no resurrection is pending;
    /// RessurectHero sets it and CheckRessurection clears it once a town takes the hero.
    /// </summary>
    public HeroStats _hero;
    /// <summary>
    /// Counts down once per world round in NewWorldRound while _hero is set; RessurectHero starts
    /// it at 3, and the hero can return only once it is 0 or below.
    /// </summary>
    public int _heroDaysToRessurect;

    int _id;
    protected Texture2D _flagTexture;
    public Faction _faction = new Faction(Faction.Enum.NEUTRAL );
    protected PlayerType _playerType;
    /// <summary>
    /// Stays -1 until Deserialize reads the color attribute; it indexes FlagColor for both GetColor
    /// and the flag texture.
    /// </summary>
    protected int _colorIndex = -1;
    protected int _gold;
    protected int _mana;
    protected int _manaMaximum;
    /// <summary>
    /// Recomputed by UpdateSpellPower as 1 plus town bonuses, capped at 5.
    /// </summary>
    protected int _spellPower = 1;
    public Transform _towns;
    public Transform _mines;
    public Transform _armies;
    public Transform _places;
    public Transform _battleUnits;
    public Transform _fortification;

    /// <summary>
    /// World round on which production was last restored; a new week starts once the current round
    /// is at least GetProductionWeekLength rounds past it.
    /// </summary>
    int _lastNewWeek = 1;
    /// <summary>
    /// Consecutive rounds spent without a town; set back to 0 in any round that ends with a town
    /// owned.
    /// </summary>
    int _daysInExile;
    List<MagicAbility> _spells = new List<MagicAbility>();

    /// <summary>
    /// Allows one cast per battle turn; cleared in NewBattleTurn when this player's turn begins.
    /// </summary>
    bool _castedThisTurn;

    /// <summary>
    /// Null until SetLastCameraPos runs or a saved position is loaded; GetLastCameraPos falls back
    /// to owned objects meanwhile.
    /// </summary>
    System.Nullable<Vector3> _lastCameraPos;
    protected GameObject _lastSelectedArmy;

    public virtual string GetName()
    {
        return name;
    }

    public int GetGold() { return _gold; }

    public int GetMana() { return _mana; }

    public int GetManaMax() { return _manaMaximum; }

    public int GetSpellPower() { return _spellPower; }

    public PlayerType Type() { return _playerType; }

    public bool IsHuman() { return _playerType == PlayerType.Human; }

    public bool IsIndependents() { return _playerType == PlayerType.Independents; }

    /// <summary>
    /// Turns the id into a single bit: id 0 gives 1, id 3 gives 8; PlayersController.GetPlayer
    /// looks players up by this value.
    /// </summary>
    public int GetIndex() { return (int)Mathf.Pow( 2, _id ); }

    public int GetTownsCount() { return _towns.childCount; }

    public Faction GetFaction() { return _faction; }

    public Texture2D GetFlagTexture() { return _flagTexture; }

    // Currently alive player or its last hero before death
    public HeroStats GetHero()
    {
        // A hero waiting to resurrect takes precedence over any hero found in the armies.
        return _hero == null ? GetAliveHero() : _hero;
    }

    // Only alive players
    public HeroStats GetAliveHero()
    {
        // Returns the first hero in army order, skipping null unit slots, and null when no army
        // carries one.
        foreach (Transform army in _armies)
        {
            ArmyController armyController = army.gameObject.GetComponent<ArmyController>();
            foreach (ArmyController.ArmyUnit unit in armyController.GetUnits())
            {
                HeroStats hero = unit != null ? unit._desc as HeroStats : null;
                if (hero != null)
                {
                    return hero;
                }
            }
        }
        return null;
    }

    public ArmyController GetHeroArmy()
    {
        foreach (Transform army in _armies)
        {
            ArmyController controller = army.GetComponent<ArmyController>();
            if (controller.HasHero())
            {
                return controller;
            }
        }
        return null;
    }

    public List<MagicAbility> GetSpells()
    {
        return _spells;
    }

    public bool HasAnySpell()
    {
        return _spells.Count > 0;
    }

    /// <summary>
    /// Needs both an unused cast this turn and enough mana; a cost equal to the current mana is
    /// allowed.
    /// </summary>
    public bool CanCastSpell(int manaCost)
    {
        return _castedThisTurn == false && manaCost <= _mana;
    }

    public void ResetCastedThisTurn()
    {
        _castedThisTurn = false;
    }

    public bool CastedThisTurn()
    {
        return _castedThisTurn;
    }

    public void CastSpell(int manaCost)
    {
        // Spends without checking, so CanCastSpell is the precondition that keeps mana from going
        // below zero.
        _castedThisTurn = true;
        _mana -= manaCost;
    }

    public virtual void AddGold(int gold)
    {
        _gold += gold;
    }

    public void AddMana(int mana)
    {
        _mana += mana;
    }

    public bool AddSpell(MagicAbility newSpell)
    {
        // A spell already in the list is rejected and false tells the caller nothing was added.
        if (_spells.Contains(newSpell))
        {
            return false;
        }
        _spells.Add(newSpell);
        return true;
    }

    public void AddArmy(ArmyController army)
    {
        // Ownership is expressed only by parenting under _armies; counting, income and
        // serialization all walk these children.
        army.gameObject.transform.SetParent(_armies);
    }

    public void AddTown(TownController town)
    {
        town.transform.SetParent(_towns);
        // Reports the new town's gold including place bonuses from DayIncome, then recomputes
        // spell power because it depends on town statuses.
        AddIncomeNews(ResourceType.GOLD, DayIncome(town, ResourceType.GOLD), true);
        UpdateSpellPower();
    }

    public void AddMine(MineController mine)
    {
        mine.transform.SetParent(_mines);
        // The mine's _name serves as the resource type for both the news entry and the income
        // lookup.
        AddIncomeNews(mine._name, mine.DayIncome(mine._name), true);
    }

    public void AddPlace(OwnedPlaceController place)
    {
        place.transform.SetParent(_places);
    }

    public virtual void AddNews(string news, PlayerController player, Transform parent = null)
    {
        // Overriden by HumanPlayer
    }

    public virtual void AddIncomeNews(ResourceType type, int value, bool isDaily)
    {
        // Overriden by HumanPlayer
    }

    public void SetLastCameraPos( Vector3 pos )
    {
        _lastCameraPos = pos;
    }

    public Vector3 GetLastCameraPos()
    {
        // Fallback order when no position was stored: the army carrying a hero, then the first
        // town, then the first army, then the world origin.
        if (_lastCameraPos == null)
        {
            foreach (Transform a in _armies)
            {
                ArmyController army = a.GetComponent<ArmyController>();
                if (army.HasHero())
                {
                    return army.transform.position;
                }
            }
            if (_towns.childCount > 0)
            {
                return _towns.GetChild(0).position;
            }
            if (_armies.childCount > 0)
            {
                return _armies.GetChild(0).position;
            }
            return Vector3.zero;
        }
        return _lastCameraPos.Value;
    }

    public ModelObjectController GetFirstArmy()
    {
        // Null when there are no armies, or when the first child has no ModelObjectController.
        if (_armies.childCount == 0)
        {
            return null;
        }
        Transform t = _armies.GetChild(0);
        return t != null ? t.gameObject.GetComponent<ModelObjectController>() : null;
    }

    public ArmyController GetUnusedArmy()
    {
        foreach (Transform army in _armies)
        {
            ArmyController controller = army.gameObject.GetComponent<ArmyController>();
            // An army counts as unused while it still has moves left and is not sitting in a town.
            if (controller.Moves > 0 && controller.GetTown() == null)
            {
                return controller;
            }
        }
        return null;
    }

    public bool NoAliveBattleUnits()
    {
        foreach (Transform battleUnit in _battleUnits)
        {
            BattleUnitController controller = battleUnit.gameObject.GetComponent<BattleUnitController>();
            // Units flagged by ExcludeFromWinCheck do not keep the side alive; an empty
            // _battleUnits also yields true.
            if (controller.ExcludeFromWinCheck() == false && controller.IsDead() == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool NoAliveHeroInBattle()
    {
        foreach (Transform battleUnit in _battleUnits)
        {
            BattleUnitController controller = battleUnit.gameObject.GetComponent<BattleUnitController>();
            if (controller.GetUnitStats().GetUnitType() == UnitStats.Type.HERO && controller.IsDead() == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsAlive()
    {
        // Owning neither an army nor a town means defeat; mines and places alone do not keep a
        // player alive.
        return _armies.childCount > 0 || _towns.childCount > 0;
    }

    public void OnChangeOwnership()
    {
        // Spell power is refreshed first since towns may have changed hands; the defeat event
        // fires only once the last army and town are gone.
        UpdateSpellPower();
        if (!IsAlive())
        {
            EventController.OnPlayerDefeated( this );
        }
    }

    public virtual void CheckExpelation()
    {
        // Tutorial games and the Independents owner are never exiled.
        if ( GameConfiguration._gameType == GameType.Tutorial)
        {
            return;
        }

        if ( IsIndependents() )
        {
            return;
        }

        // After more than five townless rounds every army is destroyed through ReleaseResource
        // with a null owner; from 1 to 5 days only a human is warned. Example: 6 days releases the
        // armies, while 3 days shows the modal, whose exileDaysLeft reads 5 - 3 + 1 = 3.
        if (_daysInExile > 5)
        {
            ReleaseResource(null, _armies);
        }
        else if (IsHuman() && _daysInExile > 0)
        {
            CallbackWindow window = EventWindow.Create(
                Localization.Get( "$GUI_MODAL_EXILE" ),
                Localization.Get( "$GUI_MODAL_EXILE_INFO", this ), false, null, false ) ;
            ( this as HumanPlayer ).AddEvent( window );
        }
    }
    /// <summary>
    /// Runs each world turn while a hero is pending. With days left it only announces the count; at
    /// 0 or below it puts the hero into the first town whose garrison is missing or has room and
    /// clears _hero. With no town, or every garrison full, the unable message repeats and the hero
    /// stays pending for the next turn.
    /// </summary>
    void CheckRessurection()
    {
        if (_hero != null)
        {
            bool failedToRessurect = true;
            if (_heroDaysToRessurect > 0)
            {
                SimpleAnnotationParser parser = new SimpleAnnotationParser("unitName", _hero.Title);
                parser.AddPair("count", _heroDaysToRessurect.ToString());
                AddNews(Localization.Get("$NEWS_HERO_RESSURECT_LEFT", parser), this);
                failedToRessurect = false;
            }
            else if (_towns.childCount > 0)
            {
                foreach (Transform t in _towns)
                {
                    TownController town = t.GetComponent<TownController>();
                    if (town.GetArmy() == null || town.GetArmy().IsFull() == false)
                    {
                        AddNews(Localization.Get("$NEWS_HERO_RESSURECT", _hero), this);
                        town.RessurectHero(_hero);
                        _hero = null;
                        failedToRessurect = false;
                        break;
                    }
                }

            }
            if (failedToRessurect)
            {
                AddNews(Localization.Get("$NEWS_HERO_RESSURECT_UNABLE", _hero), this);
            }
        }
    }

    public void RessurectHero( HeroStats hero )
    {
        _hero = hero;
        _heroDaysToRessurect = 3;
    }

    public virtual void NewBattleTurn(PlayerController player)
    {
        // Only the side whose turn begins regains its cast, but every unit on this side gets
        // OnNewTurn with the active player.
        if ( player == this)
        {
            _castedThisTurn = false;
        }

        foreach (Transform battleUnit in _battleUnits)
        {
            battleUnit.gameObject.GetComponent<BattleUnitController>().OnNewTurn(player);
        }
    }

    public void EndBattleTurn(PlayerController player)
    {
        foreach (Transform unit in _battleUnits)
        {
            unit.gameObject.GetComponent<BattleUnitController>().EndTurn(player);
        }
    }

    public void NewBattleRound()
    {
        foreach (Transform unit in _battleUnits)
        {
            unit.GetComponent<BattleUnitController>().OnNewRound();
        }
    }

    public virtual void OnBattleStart()
    {
        foreach ( Transform battleUnit in _battleUnits )
        {
            battleUnit.GetComponent<BattleUnitController>().OnBattleStart();
        }
    }

    public virtual void OnBattleEnd()
    {
        foreach (Transform unit in _battleUnits)
        {
            BattleUnitController battleUnit = unit.gameObject.GetComponent<BattleUnitController>();
            // Units without a BattleUnitController are skipped.
            if (battleUnit != null)
            {
                battleUnit.RemoveBattlePassives();
            }
        }
    }

    /// <summary>
    /// Starts at 1 and adds status minus 1, never negative, per town, then caps at 5. Example:
    /// towns whose status casts to 1, 2 and 3 add 0, 1 and 2 for a total of 4; one more town of
    /// status 3 would make 6, capped to 5.
    /// </summary>
    void UpdateSpellPower()
    {
        _spellPower = 1;
        foreach (Transform town in _towns)
        {
            TownController controller = town.GetComponent<TownController>();
            int statusValue = (int)controller.GetStatus();
            _spellPower += Mathf.Max( 0, statusValue - 1 );
        }
        _spellPower = Mathf.Min(5, _spellPower);
    }

    public virtual void OnNewGame()
    {
        // Mana starts full: current and maximum both take the mana income.
        _mana = _manaMaximum = Income(ResourceType.MANA);
        UpdateSpellPower();
    }

    public virtual void NewWorldRound(int round)
    {
        // Armies and towns roll over before the round's income is counted.
        foreach (Transform a in _armies)
        {
            a.gameObject.GetComponent<ArmyController>().NewWorldRound();
        }
        foreach (Transform t in _towns)
        {
            t.gameObject.GetComponent<TownController>().NewWorldRound();
        }
        AddGold(Income(ResourceType.GOLD));
        // Mana does not accumulate like gold: each round it is reset to a fresh maximum equal to
        // that round's mana income.
        _mana = _manaMaximum = Income(ResourceType.MANA);
        UpdateSpellPower();

        // Summon new wave of troops
        bool isNewWeek = round - _lastNewWeek >= GetProductionWeekLength();
        // Example: with _lastNewWeek 1 and a week of 7, round 8 is the first to restore production
        // and sets _lastNewWeek to 8; a hero ProductionBonus of 2 moves that to round 6.
        if (isNewWeek)
        {
            _lastNewWeek = round;
            foreach (Transform t in _towns)
            {
                TownController town = t.GetComponent<TownController>();
                town.RestoreProduction();
            }
            if (IsHuman())
            {
                CallbackWindow window = EventWindow.Create(
                    Localization.Get( "$GUI_MODAL_NEW_WEEK" ),
                    Localization.Get( "$GUI_MODAL_NEW_WEEK_INFO" ),
                    false, null, false );
                (this as HumanPlayer).AddEvent( window );
            }
        }

        if (_hero != null)
        {
            // May drop to zero or below; CheckRessurection treats any value at or under 0 as
            // ready.
            _heroDaysToRessurect--;
        }

        // Counts consecutive townless rounds; owning any town at round end resets it, which is
        // what CheckExpelation reads.
        _daysInExile = _towns.transform.childCount == 0 ? _daysInExile + 1 : 0;
    }

    public virtual void NewWorldTurn()
    {
        // Overriden by HumanPlayer and ComputerPlayer
        CheckExpelation();
        CheckRessurection();
    }

    public virtual void EndWorldTurn()
    {
        // Overriden by HumanPlayer and ComputerPlayer
    }

    public virtual bool BattleThink(BattleUIController ui, List<PlayerController> combatants)
    {
        // Handle combat UI if some previous actions are still animated
        // Human player has handled its input
        if (ui.IsActionInProgress())
        {
            return false;
        }

        // Solve pending actions
        foreach (Transform unit in _battleUnits)
        {
            BattleUnitController battleUnit = unit.gameObject.GetComponent<BattleUnitController>();
            if (battleUnit.IsDead())
            {
                continue;
            }

            List<PassiveAbility> passives = battleUnit.GetPassives();
            // Walking from the end keeps the remaining indices valid if a passive removes itself
            // during OnBattleThink; the first passive that returns false ends the whole think with
            // false.
            for (int i = passives.Count - 1; i >= 0; --i)
            {
                if (passives[i].OnBattleThink(ui, battleUnit) == false)
                {
                    return false;
                }
            }
        }

        // Ok feel free to think about current round actions
        return _playerType == PlayerType.Human ? false : true;
    }

    // Returns information whether the world UI has battles to update
    // Only HumanPlayer should use this method
    public virtual bool WorldThink(WorldUIController ui, WorldMapController map)
    {
        // Only human and computer players need to think about world tick
        return false;
    }

    /// <summary>
    /// Town income scaled by a factor that starts at 1 and grows with each owned place's increment.
    /// Example: two places adding 0.25 each give 1.5, so a town yielding 100 brings 150; the cast
    /// drops any fraction.
    /// </summary>
    int DayIncome(TownController town, ResourceType type)
    {
        // Apply place bonus
        float bonus = 1;
        foreach (Transform place in _places)
        {
            bonus += place.GetComponent<OwnedPlaceController>().TownIncomeIncrement( type );
        }
        return (int)(town.DayIncome( type ) * bonus);
    }

    /// <summary>
    /// Flat 50 gold and 10 mana per round plus what each army reports through GetIncome; other
    /// resource types start from 0.
    /// </summary>
    public int IncomeBase( ResourceType type )
    {
        // Some basic income
        int income = 0;
        if (type == ResourceType.GOLD)
        {
            income += 50;
        }
        if (type == ResourceType.MANA)
        {
            income += 10;
        }
        foreach (Transform army in _armies)
        {
            income += army.gameObject.GetComponent<ArmyController>().GetIncome( type );
        }
        return income;
    }

    public int IncomeCities( ResourceType type )
    {
        int income = 0;
        foreach (Transform t in _towns)
        {
            income += DayIncome( t.gameObject.GetComponent<TownController>(), type );
        }
        return income;
    }

    public int IncomeMines( ResourceType type )
    {
        int income = 0;
        foreach (Transform mine in _mines)
        {
            income += mine.gameObject.GetComponent<MineController>().DayIncome( type );
        }
        return income;
    }

    /// <summary>
    /// Upkeep is charged only against gold, so the result is 0 or negative.
    /// </summary>
    public int IncomeUnits( ResourceType type )
    {
        int income = 0;
        if (type == ResourceType.GOLD)
        {
            foreach ( Transform army in _armies)
            {
                ArmyController controller = army.gameObject.GetComponent<ArmyController>();
                income -= controller.GetUpkeep();
            }
        }
        return income;
    }

    /// <summary>
    /// Example: 50 base gold, 120 from towns, 30 from mines and 40 upkeep give 160 gold for the
    /// round.
    /// </summary>
    public virtual int Income(ResourceType type)
    {
        return IncomeBase(type) +
               IncomeCities(type) +
               IncomeMines(type) +
               IncomeUnits( type );
    }

    /// <summary>
    /// Starts from a 7-round week and subtracts every ProductionBonus passive of GetHero, which
    /// includes a hero still waiting to resurrect.
    /// </summary>
    public int GetProductionWeekLength()
    {
        int length = 7;
        HeroStats hero = GetHero();
        if (hero != null)
        {
            foreach (PassiveAbility ability in hero.Passives)
            {
                ProductionBonus bonus = ability as ProductionBonus;
                if (bonus != null)
                {
                    length -= bonus.GetBonus();
                }
            }
        }
        return length;
    }

    public void ToBattle()
    {
        // Only world-map containers are hidden; _battleUnits and _fortification stay active for
        // the battle.
        _armies.gameObject.SetActive(false);
        _towns.gameObject.SetActive(false);
        _mines.gameObject.SetActive(false);
        _places.gameObject.SetActive(false);
    }

    public virtual void ToMap()
    {
        _armies.gameObject.SetActive(true);
        _towns.gameObject.SetActive(true);
        _mines.gameObject.SetActive(true);
        _places.gameObject.SetActive(true);

        // Cleanup battle units
        foreach (Transform unit in _battleUnits)
        {
            // Unity defers Destroy to the end of the frame, so children can be destroyed while
            // this transform is still being iterated.
            Destroy(unit.gameObject);
        }

        // Cleanup fortification
        foreach ( Transform fieldWithFort in _fortification)
        {
            Destroy(fieldWithFort.gameObject);
        }
    }

    public void BuildFortification(TownController town, MapController map)
    {
        FortificationBuilder builder = new FortificationBuilder( this, town.GetFortificationType(), town.GetFaction() );
        builder.Build( map );
        if ( town.GetStatus() >= TownController.Status.Town )
        {
            // Hexes (4,7) and (9,7) are the fixed banner spots for towns of status Town or better
            // on the battle map.
            BannerController.Create( GetFaction(), GetColor(), map.GetHex( 4, 7 ) );
            BannerController.Create( GetFaction(), GetColor(), map.GetHex( 9, 7 ) );
        }
    }

    /// <summary>
    /// With a null player every child is destroyed, armies through their own
    /// ArmyController.Destroy; otherwise each child goes to player through SetOwner. The loop runs
    /// from the last child down so the indices still ahead stay valid if a child leaves this parent
    /// during a step.
    /// </summary>
    void ReleaseResource(
        PlayerController player,
        Transform parent )
    {
        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            GameObject obj = parent.GetChild(i).gameObject;
            if (player == null)
            {
                ArmyController controller = obj.GetComponent<ArmyController>();
                if (controller)
                {
                    controller.Destroy();
                }
                else
                {
                    Destroy(obj);
                }
            }
            else
            {
                OwnedObjectController owned = obj.GetComponent<OwnedObjectController>();
                owned.SetOwner(player);
            }
        }
    }

    /// <summary>
    /// Hands every army, town, mine and place to player, or destroys them all when player is null.
    /// </summary>
    public void ReleaseResources(PlayerController player)
    {
        ReleaseResource( player, _armies );
        ReleaseResource(player, _towns);
        ReleaseResource(player, _mines );
        ReleaseResource(player, _places );
    }

    void SetVisibility(WorldMapController map, Transform parent)
    {
        foreach (Transform t in parent)
        {
            // Each owned object reveals the map around its hex up to its own visible distance.
            OwnedObjectController owned = t.GetComponent<OwnedObjectController>();
            HexagonController hex = owned.GetField().GetComponent<HexagonController>();
            int distance = owned.GetVisibleDistance();

            map.SetVisibility( this, hex, distance );
        }
    }

    public void SetVisibility( WorldMapController map )
    {
        SetVisibility(map, _armies);
        SetVisibility(map, _towns);
        SetVisibility(map, _mines);
        SetVisibility(map, _places);
    }

    /// <summary>
    /// Shortest distance from position to any town, or to any place whose GetDomainDistance is 0 or
    /// more; 1000 when nothing qualifies.
    /// </summary>
    public float GetDomainDistance( Vector3 position )
    {
        float distance = 1000;
        foreach (Transform t in _towns)
        {
            float location = Mathf.Abs((t.transform.position - position).magnitude);
            if ( location < distance)
            {
                distance = location;
            }
        }
        foreach (Transform t in _places)
        {
            OwnedPlaceController controller = t.GetComponent<OwnedPlaceController>();
            if (controller.GetDomainDistance() >= 0)
            {
                float location = Mathf.Abs( ( t.transform.position - position).magnitude );
                if ( location < distance )
                {
                    distance = location;
                }
            }
        }
        return distance;
    }

    public Color GetColor()
    {
        return FlagColor.GetColor( _colorIndex );
    }

    /// <summary>
    /// 256x256 flag: columns above 128 get the player color times white, the rest are darkened to
    /// 80 percent of it; Apply uploads the pixels once all are set.
    /// </summary>
    protected void CreateFlagTexture()
    {
        _flagTexture = new Texture2D( 256, 256, TextureFormat.RGB24, false );
        Color flagChange = FlagColor.GetColor( _colorIndex );
        for ( int y = 0; y < _flagTexture.width; ++y )
        {
            for ( int x = 0; x < _flagTexture.height; ++x )
            {
                Color imageColor = x > _flagTexture.width * 0.5 ? Color.white : new Color( 0.8f, 0.8f, 0.8f );
                Color finalColor = imageColor * flagChange;
                _flagTexture.SetPixel( x, y, finalColor );
            }
        }
        _flagTexture.Apply();
    }

    /// <summary>
    /// Resolves placeholders for Localization; anything other than playerName and exileDaysLeft
    /// comes back unchanged. Example: 2 days in exile reads 5 - 2 + 1 = 4.
    /// </summary>
    public string ParseAnnotation( string annotation )
    {
        if ( annotation == "playerName" )
        {
            return GetName();
        }
        if ( annotation == "exileDaysLeft" )
        {
            return ( 5 - _daysInExile + 1 ).ToString();
        }
        return annotation;
    }

    void SerializeObjects( XmlWriter writer, Transform parent )
    {
        foreach ( Transform t in parent )
        {
            GameObjectController controller = t.GetComponent<GameObjectController>();
            controller.Serialize( writer );
        }
    }

    /// <summary>
    /// Names are joined by commas with none after the last, for example two spells give
    /// Name1,Name2; with an empty book no element is written and loading leaves _spells as it is.
    /// </summary>
    void SerializeSpells( XmlWriter writer )
    {
        if ( _spells.Count == 0 ) return;
        string spellList = string.Empty;
        foreach ( MagicAbility ability in _spells )
        {
            spellList += ability.Name + ( ability == _spells.Last() ? string.Empty : "," );
        }
        writer.WriteElementString( "spells", spellList );
    }

    /// <summary>
    /// Conditional attributes: daysInExile only when positive, lastCameraPosition only when set,
    /// and daysToRessurect plus a nested hero element only while a hero waits. Child elements
    /// follow in the order spells, armies, towns, mines, places, each written by its own
    /// controller.
    /// </summary>
    public void Serialize( XmlWriter writer )
    {
        writer.WriteStartElement( "player" );
        writer.WriteAttributeString( "id", _id.ToString() );
        writer.WriteAttributeString( "name", name );
        writer.WriteAttributeString( "faction", _faction.GetName() );
        writer.WriteAttributeString( "playerType", _playerType.ToString() );
        writer.WriteAttributeString( "color", _colorIndex.ToString() );
        writer.WriteAttributeString( "isAlive", IsAlive().ToString() );
        if ( _daysInExile > 0 )
        {
            writer.WriteAttributeString( "daysInExile", _daysInExile.ToString() );
        }
        writer.WriteAttributeString( "lastNewWeek", _lastNewWeek.ToString() );
        writer.WriteAttributeString( "gold", _gold.ToString() );
        writer.WriteAttributeString( "mana", _mana.ToString() );
        writer.WriteAttributeString( "manaMaximum", _manaMaximum.ToString() );

        if ( _lastCameraPos != null )
        {
            writer.WriteAttributeString( "lastCameraPosition", _lastCameraPos.ToString() );
        }
        if (_hero != null)
        {
            writer.WriteAttributeString("daysToRessurect", _heroDaysToRessurect.ToString());
            _hero.Serialize(writer);
        }
        SerializeSpells( writer );
        SerializeObjects( writer, _armies );
        SerializeObjects( writer, _towns );
        SerializeObjects( writer, _mines );
        SerializeObjects( writer, _places );
        writer.WriteEndElement();
    }

    void DeserializeObject( XmlNode node, string path, MapController map )
    {
        // Instantiates the prefab at path, lets its controller read its own state, then claims it
        // for this player when it is an owned object.
        GameObject obj = UnityHelper.CreatePrefab( path, null );
        GameObjectController controller = obj.GetComponent<GameObjectController>();
        controller.Deserialize( node, map );
        OwnedObjectController owned = obj.GetComponent<OwnedObjectController>();
        if ( owned )
        {
            owned.SetOwner( this );
        }
    }

    void DeserializeSpells( XmlNode node )
    {
        // Replaces the whole book with the comma-separated names looked up in ConfigStatsProvider;
        // unlike AddSpell, repeated names are not filtered out.
        _spells.Clear();
        var spells = node.InnerText.Split(',').ToList();
        foreach ( string spell in spells )
        {
            _spells.Add( ConfigStatsProvider.GetSpell( spell ) );
        }
    }

    void DeserializeHero( XmlNode node )
    {
        string faction = XmlHelper.GetAttr( node, "faction" );
        string type = XmlHelper.GetAttr( node, "type" );
        // Built at level 1 from faction and type, then the rest of the hero is read from the node.
        _hero = UnitStats.Create( faction, type, 1 ) as HeroStats;
        _hero.Deserialize( node );
    }

    void DeserializeBonus( XmlNode node )
    {
        // Only the first child of a startBonus counts: gold is added, a spell goes through
        // AddSpell, and an artifact goes to the first living hero or is dropped when there is
        // none.
        XmlNode bonus = node.FirstChild;
        if ( bonus.Name == "gold" )
        {
            AddGold( XmlHelper.GetInt( bonus, 0 ) );
        }
        else if ( bonus.Name == "spell" )
        {
            AddSpell( ConfigStatsProvider.GetSpell( bonus.InnerText ) );
        }
        else if (bonus.Name == "artifact")
        {
            HeroStats hero = GetAliveHero();
            if ( hero != null )
            {
                hero.AddArtifact( ConfigStatsProvider.GetArtifact( bonus.InnerText ) );
            }
        }
    }

    public virtual void Deserialize( XmlNode node, MapController map )
    {
        // Plain fields come first; the _manaMaximum default, Income of mana, is computed from what
        // the player owns before the child objects below are created.
        _id = XmlHelper.GetAttrInt( node, "id", 0 );
        name = XmlHelper.GetAttr( node, "name" );
        _faction = RandomFaction.Create( XmlHelper.GetAttr( node, "faction" ) );
        _playerType = XmlHelper.GetAttr( node, "playerType", "Computer" ).ToEnum<PlayerType>( true, PlayerType.Independents );
        _colorIndex = XmlHelper.GetAttrInt( node, "color" );
        _daysInExile = XmlHelper.GetAttrInt( node, "daysInExile" );
        _lastNewWeek = XmlHelper.GetAttrInt( node, "lastNewWeek", 1 );
        _heroDaysToRessurect = XmlHelper.GetAttrInt( node, "daysToRessurect" );
        _gold = XmlHelper.GetAttrInt( node, "gold" );
        _mana = XmlHelper.GetAttrInt( node, "mana" );
        _manaMaximum = XmlHelper.GetAttrInt( node, "manaMaximum", Income( ResourceType.MANA ) );

        // The flag texture is built from the color just read, before any object below is handed to
        // this player.
        CreateFlagTexture();
        foreach ( XmlNode obj in node.ChildNodes )
        {
            string objName = XmlHelper.GetAttr( obj, "name" );
            if ( obj.Name == "mine" )
            {
                DeserializeObject( obj, "worldMap/mines/" + objName, map );
            }
            else if ( obj.Name == "army" )
            {
                DeserializeObject( obj, "worldMap/armies/" + objName, map );
            }
            else if ( obj.Name == "town" )
            {
                DeserializeObject( obj, "worldMap/towns/" + objName, map );
            }
            else if ( obj.Name == "place" )
            {
                DeserializeObject( obj, "worldMap/places/" + objName, map );
            }
            else if ( obj.Name == "spells" )
            {
                DeserializeSpells( obj );
            }
            else if (obj.Name == "hero")
            {
                DeserializeHero( obj );
            }
            else if ( obj.Name == "startBonus" )
            {
                DeserializeBonus( obj );
            }
        }
        // Restored last; without the attribute GetLastCameraPos falls back to owned objects.
        if ( XmlHelper.HasAttr( node, "lastCameraPosition" ) )
        {
            _lastCameraPos = XmlHelper.GetAttrVector3( node, "lastCameraPosition" );
        }
    }
}

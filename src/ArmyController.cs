/*
 * Keeps a world-map army as six fixed slots, where each slot is null or an ArmyUnit that pairs a
 * unit stack's stats with an active flag. Moves, strength, upkeep, income and rewards are all
 * worked out by walking those slots, so code that reads them checks for empty slots. While a ship
 * is boarded, the ship supplies the army's moves and its model until Disembark. SetField updates
 * visibility and domain news and can start a battle or fire a hex trigger. Splitting and absorbing
 * move stacks between slot lists and then refresh the model and UI. Serialize writes one element
 * per slot, with "none" for empty ones, so Deserialize rebuilds the same slot positions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Collections.Generic;

/*
 * Armada of group of heroes
 */
public class ArmyController : MovingUnitController
{
    /// <summary>
    /// Holds one slot's content: the unit stats plus whether the stack takes part in moves.
    /// Inactive stacks stay behind in SplitByActive and are skipped by active-only strength, Moves
    /// and GetMaxMoves.
    /// </summary>
    public class ArmyUnit
    {
        public UnitStats _desc;
        public bool _isActive;

        public ArmyUnit(UnitStats desc, bool active)
        {
            _desc = desc;
            _isActive = active;
        }

        /// <summary>
        /// Called from RemoveDeadUnits once the stack has no lives left. Only hero stacks are
        /// passed to the owner's RessurectHero; any other unit type is simply dropped.
        /// </summary>
        public void OnDestroy(PlayerController owner)
        {
            if(_desc.GetUnitType() == UnitStats.Type.HERO)
            {
                /* killed hero resurrects after some time */
                owner.RessurectHero(_desc as HeroStats);
            }
        }
    }

    /// <summary>
    /// Sets the slot count. _units is created with this many entries, and RemoveDeadUnits,
    /// SplitByActive and AbsorbArmy index up to it, so slot lists must keep exactly this length.
    /// </summary>
    public static int MaxUnitCount = 6;

    /// <summary>
    /// While set, moves come from the ship, the ship becomes the displayed model, HasPassive
    /// reports MoveOnWater and Serialize writes a ship attribute.
    /// </summary>
    ShipController _ship;
    /// <summary>
    /// Created only for human owners in SetOwner, and destroyed when the army passes to a non-human
    /// owner.
    /// </summary>
    GameObject _cursor;

    MoveOrBattleAbility _mainAbility = new MoveOrBattleAbility();
    /// <summary>
    /// Starts with MaxUnitCount null entries, so slot indices 0 to 5 are valid before any unit is
    /// added.
    /// </summary>
    List<ArmyUnit> _units = new List<ArmyUnit>(new ArmyUnit[MaxUnitCount]);
    /// <summary>
    /// Holds player indices and is cleared in NewWorldRound, so entering a given player's domain
    /// sends news at most once per turn.
    /// </summary>
    List<int> _enteredDomains = new List<int>(); /* domains (cities) that army entered during current turn */

    public override Ability MainAttackAbility
    {
        get { return _mainAbility; }
    }

    /* hero is not dead and is a hero type */
    bool IsValidHero(ArmyUnit unit)
    {
        return unit != null && !unit._desc.IsDead() && unit._desc.GetUnitType() == UnitStats.Type.HERO;
    }

    /// <summary>
    /// Splits amount by integer division among living heroes: 100 over 3 heroes gives each 33, and
    /// the remaining 1 is lost. With no living hero, the second loop skips every slot, so the
    /// division is never reached.
    /// </summary>
    public void AddExperince(int amount)
    {
        int heroesNum = 0;
        foreach (ArmyUnit unit in _units)
        {
            if (IsValidHero(unit))
                heroesNum++;
        }
        foreach (ArmyUnit unit in _units)
        {
            if (!IsValidHero(unit))
                continue;
            HeroStats hunit = unit._desc as HeroStats;
            hunit.AddExperience(amount / heroesNum, GetOwner());
        }
    }

    /// <summary>
    /// An army with no stack holding lives left does not block other units.
    /// </summary>
    public override bool CanPassThrough(MovingUnitController unit)
    {
        return base.CanPassThrough(unit) || IsDead();
    }

    /// <summary>
    /// Gold always goes to the owner. Artifacts go to the army's first hero-type unit when it is a
    /// HeroStats. Otherwise they go into a new treasure chest with zero gold on the army's hex.
    /// </summary>
    public void AddReward(Reward reward)
    {
        GetOwner().AddGold(reward.GetGold());
        if (GetHero() is HeroStats && reward.GetArtifacts().Count > 0)
        {
            HeroStats hero = GetHero() as HeroStats;
            foreach (var artifact in reward.GetArtifacts())
            {
                hero.AddArtifact(artifact);
            }
        }
        else if (reward.GetArtifacts().Count > 0)
        {
            /* no hero -> create chest! */
            WorldHexagonController hex = Hex.GetComponent<WorldHexagonController>();
            WorldMapController map = hex.GetWorldMap();
            TreasureController chest = map.CreateTreasure(hex);
            chest._gold = 0;
            foreach (var artifact in reward.GetArtifacts())
            {
                chest.AddArtifact(artifact);
            }
        }
    }

    /// <summary>
    /// Sums stack strengths and skips empty slots. With onlyActive, only stacks flagged active
    /// count; VictoryChance uses this for the attacker.
    /// </summary>
    public float GetArmyStrength(bool onlyActive=false)
    {
        float strength = 0;
        foreach (var pair in _units)
        {
            if (pair == null || pair._desc == null)
                continue;
            if (onlyActive && !pair._isActive)
                continue;
            strength += pair._desc.GetStrength();
        }
        return strength;
    }

    public int GetExperinceForAllUnits()
    {
        int exp = 0;
        foreach (var pair in _units)
        {
            if (pair == null || pair._desc == null)
                continue;
            exp += pair._desc.ExperienceFor();
        }
        return exp;
    }

    /// <summary>
    /// Builds the loot for beating this army: gold from each stack, plus every hero artifact, which
    /// is taken off the hero as it is added.
    /// </summary>
    public virtual Reward GetReward()
    {
        Reward reward = new Reward();
        foreach (var pair in _units)
        {
            if (pair == null)
                continue;
            reward.AddGold(pair._desc.GoldFor());
            HeroStats hpair = pair._desc as HeroStats;
            if (hpair == null)
                continue;
            // The loop runs over a copy, so removing artifacts from the hero inside it cannot
            // disturb the enumeration.
            List<Artifact> artifacts = new List<Artifact>(hpair.GetArtifacts());
            foreach (var artifact in artifacts)
            {
                reward.AddArtifact(artifact);
                hpair.RemoveArtifact(artifact);
            }
        }
        return reward;
    }

    /// <summary>
    /// Uses a as the attacker's active strength and b as the defender's full strength, then
    /// computes 0.5 + 0.5*(a-b)/a clamped to 0..1. For a=100, b=50 the result is 0.75; equal
    /// strengths give 0.5; b of 2a or more gives 0. A null target gives 1 and a null source gives
    /// 0.
    /// </summary>
    public static float VictoryChance(ArmyController srcArmy, ArmyController tgtArmy)
    {
        if (tgtArmy == null)
            return 1;
        if (srcArmy == null)
            return 0;
        float a = srcArmy.GetArmyStrength(true);
        float b = tgtArmy.GetArmyStrength(false);
        float c = a - b;
        float res = 0.5f + 0.5f * c / a;
        return MathHelper.Clamp(res, 0, 1);
    }

    /// <summary>
    /// Aboard a ship, the ship's moves are used. Otherwise it is the lowest remaining moves among
    /// active stacks, starting from 100. Active stacks with 5 and 3 give 3, and an army with no
    /// active stack reports 100.
    /// </summary>
    public override int Moves
    {
        get
        {
            if (_units == null)
                return 0;
            if (_ship)
                return _ship.GetMoves();
            int ms = 100;
            foreach (var unit in _units)
            {
                if (unit != null && unit._desc != null && unit._isActive && unit._desc.GetMoves() < ms)
                    ms = unit._desc.GetMoves();
            }
            return ms;
        }
    }

    /// <summary>
    /// Follows the same rule for the maximum: the ship's maximum when boarded, else the smallest
    /// maximum among active stacks, at most 100.
    /// </summary>
    public override int GetMaxMoves()
    {
        int ms = 100;
        if (_units == null)
            return ms;
        if (_ship)
            return _ship.GetMaxMoves();
        foreach (var unit in _units)
        {
            if (unit == null || !unit._isActive)
                continue;
            int m = unit._desc.GetMaxMoves();
            if (m < ms)
                ms = m;
        }
        return ms;
    }

    /// <summary>
    /// Spends the points on the ship and on every stack, active or not, then on the base unit
    /// state, and returns the base result.
    /// </summary>
    public override bool Exhaust(int movePoints)
    {
        if (_ship)
            _ship.Exhaust(movePoints);
        foreach (var unit in _units)
        {
            if (unit != null)
                unit._desc.Exhaust(movePoints);
        }
        return base.Exhaust(movePoints);
    }

    public void RefreshLives()
    {
        foreach (var unit in _units)
        {
            if (unit == null)
                continue;
            unit._desc.Heal(unit._desc.GetMaxLives());
        }
    }

    public void RefreshMoves()
    {
        foreach (var unit in _units)
        {
            if (unit == null)
                continue;
            unit._desc.RefreshMoves();
        }
    }

    public bool HasHero()
    {
        return GetHero() != null;
    }

    public UnitStats GetHero()
    {
        foreach (var ustats in _units)
        {
            if(ustats != null && ustats._desc.GetUnitType() == UnitStats.Type.HERO)
                return ustats._desc;
        }
        return null;
    }

    /// <summary>
    /// Reports only MoveOnWater, and only while a ship is boarded; every other passive type returns
    /// false.
    /// </summary>
    public override bool HasPassive<T>()
    {
        return typeof(T) == typeof(MoveOnWater) && _ship != null;
    }

    /// <summary>
    /// Stores a ship only when none is boarded yet, while null always clears it. The model is
    /// refreshed either way.
    /// </summary>
    public void SetShip(ShipController ship)
    {
        if(_ship == null || ship == null)
            _ship = ship;
        UpdateModel();
    }

    /// <summary>
    /// Runs the start-of-round refresh. Moves and mana are restored; stacks heal fully when the hex
    /// is based by a town, otherwise by a quarter of max lives (max 40 heals 10). The ship is
    /// refreshed and the domain-entry memory is cleared. A missing hex is logged, and the refresh
    /// still runs.
    /// </summary>
    public void NewWorldRound()
    {
        if(!Hex)
            Debug.LogError("Army without valid hex");
        TownController town =  Hex && Hex.BasedBy ? Hex.BasedBy.GetComponent<TownController>() : null;
        foreach (var unit in _units)
        {
            if(unit == null)
                continue;
            unit._desc.RefreshMoves();
            unit._desc.RefreshMana();
            int maxHeal = unit._desc.GetMaxLives();
            unit._desc.Heal(town ? maxHeal : (int)(0.25f * maxHeal));
        }
        if(_ship)
            _ship.Refresh();
        _enteredDomains.Clear();
    }

    /// <summary>
    /// Marks each existing neighbour hex as guarded by this army, so SetField turns a step onto one
    /// of them into an encounter with it. SetOwner calls it for independent owners.
    /// </summary>
    protected virtual void GuardField()
    {
        if(Hex == null)
            return;
        WorldHexagonController hex = Hex.GetComponent<WorldHexagonController>();
        WorldMapController map = hex.GetWorldMap();
        for (int i = 0; i < map.NumNeighbours; i++)
        {
            HexagonController neigh = hex.FindNeighbour(i, true);
            WorldHexagonController whex = neigh ? neigh.GetComponent<WorldHexagonController>() : null;
            if (whex)
                whex.GuardedBy = this;
        }
    }

    /// <summary>
    /// Re-parents the army under the player's armies transform and registers it with the player
    /// before the owner-type checks.
    /// </summary>
    public override void SetOwner(PlayerController player)
    {
        base.SetOwner(player);
        transform.SetParent(player._armies);
        player.AddArmy(this);
        if(GetOwner().IsIndependents())
            GuardField();
        if (GetOwner().IsHuman())
            _cursor = ArmyCursor.Create(this).gameObject;
        else if(_cursor)
            Destroy(_cursor);
    }

    public TownController GetTown()
    {
        return Hex != null && Hex.BasedBy ? Hex.BasedBy.GetComponent<TownController>() : null;
    }

    /// <summary>
    /// Returns the first hero in slot order. Failing that, it returns the highest-level stack, with
    /// the earliest slot winning ties. UpdateModel uses it to pick the displayed model.
    /// </summary>
    public UnitStats GetMainUnit()
    {
        ArmyUnit mainUnit = null;
        foreach (var ustats in _units)
        {
            if (ustats == null)
                continue;
            if(ustats._desc.GetUnitType() == UnitStats.Type.HERO)
                return ustats._desc;
            if (mainUnit == null || mainUnit._desc.Level < ustats._desc.Level)
                mainUnit = ustats;
        }
        return mainUnit != null ? mainUnit._desc : null;
    }
    
    /// <summary>
    /// Merges the unit into the first stack of equal type. Otherwise it fills the first free slot
    /// in the order 2, 3, 1, 4, 0, 5, so new stacks fill from the middle slots outward. Returns
    /// false only when nothing matches and all slots are taken.
    /// </summary>
    public bool TryAddUnit(UnitStats unitDesc)
    {
        AnimateFlag();
        foreach (var unit in _units)
        {
            if (unit == null)
                continue;
            if (UnitStats.EqualType(unitDesc, unit._desc))
            {
                unit._desc.AddUnit(unitDesc);
                return true;
            }
        }
        int[] inds = new int[] { 2, 3, 1, 4, 0, 5 };
        foreach (var ind in inds)
        {
            if (_units[ind] == null)
            {
                _units[ind] = new ArmyController.ArmyUnit(unitDesc, true);
                UpdateModel();
                return true;
            }    
        }
        return false;
    }

    //when military unit has been moved between towns CargoShip need to move this unit here 
    public void AddUnit(UnitStats unitDesc)
    {
        // When the army is full and has no matching stack, the unit is dropped and only an error
        // is logged.
        if(!TryAddUnit(unitDesc))
            Debug.LogError("Unit cound not be added into the army");
    }

    /// <summary>
    /// Moves count units from one slot to another. A new stack made by UnitStats.Create is expected
    /// to already hold one unit, so the added count is lowered by one. A source emptied this way
    /// leaves its slot; a larger count is not checked, so the source can go below zero.
    /// </summary>
    public void SplitUnits(int from, int to, int count)
    {
        if (count == 0)
            return;
        ArmyUnit ufrom = _units[from];
        if (ufrom == null) 
            return;
        ufrom._desc._count -= count;
        if (_units[to] == null)
        {
            UnitStats unit = UnitStats.Create(ufrom._desc.UnitFaction, ufrom._desc.Name);
            // The split part is as tired as its stack.
            unit.Exhaust(unit.GetMoves() - ufrom._desc.GetMoves());
            _units[to] = new ArmyController.ArmyUnit(unit, true);
            count--;
        }
        _units[to]._desc._count += count;
        if (ufrom._desc._count == 0)
            RemoveUnit(from);
        WorldUIController.EventOnArmyChanged();
    }

    /// <summary>
    /// Empties the slot and returns what it held, which is null for an empty slot. The model is not
    /// refreshed here.
    /// </summary>
    public ArmyController.ArmyUnit RemoveUnit(int index)
    {
        ArmyUnit unit = _units[index];
        _units[index] = null;
        return unit;
    }

    public void SetUnit(ArmyController.ArmyUnit unit, int index)
    {
        _units[index] = unit;
    }

    /// <summary>
    /// Rebuilds all slots from the list by position. Missing or null entries become empty slots,
    /// entries past MaxUnitCount are ignored, and every new stack starts active.
    /// </summary>
    public void SetUnits(List<UnitStats> units)
    {
        _units = new List<ArmyController.ArmyUnit>();
        for (int i = 0; i < MaxUnitCount;i++)
        {
            if (i >= units.Count || units[i] == null)
                _units.Add(null);
            else
                _units.Add(units.Count > i ? new ArmyController.ArmyUnit(units[i], true) : null);
        }
    }

    public List<ArmyController.ArmyUnit> GetUnits()
    {
        return _units;
    }
    
    /// <summary>
    /// Counts non-empty slots, optionally only those the filter accepts.
    /// </summary>
    public int GetUnitsCount(System.Func<ArmyUnit, bool> func = null)
    {
        int count = 0;
        foreach (var unit in _units)
        {
            if (unit != null)
            {
                if(func == null || func(unit))
                    count++;
            }
        }
        return count;
    }

    public int GetRealUnitsCount() //count all units in stack, not just stack number
    {
        int count = 0;
        foreach (var unit in _units)
        {
            if (unit != null)
                count += unit._desc._count;
        }
        return count;
    }

    public UnitStats GetUnit(int index)
    {
        return _units[index] != null ? _units[index]._desc : null;
    }

    public ArmyController.ArmyUnit GetArmyUnit(int index)
    {
        return _units[index] != null ? _units[index] : null;
    }

    /// <summary>
    /// The army counts as dead when no stack has lives above zero, which includes an army with all
    /// slots empty.
    /// </summary>
    public override bool IsDead()
    {
        return !(_units.Exists(un => un != null && un._desc != null && un._desc.GetLives() > 0));
    }

    /// <summary>
    /// Multiplies per-unit upkeep by stack size: 2 per unit with 5 units adds 10.
    /// </summary>
    public int GetUpkeep()
    {
        int upkeep = 0;
        for(int i = 0; i < _units.Count; i++)
        {
            upkeep += _units[i] != null ? _units[i]._desc.UpkeepPerUnit() * _units[i]._desc.GetCount() : 0;
        }
        return upkeep;
    }

    public int GetIncome(ResourceType resource)
    {
        int income = 0;
        for (int i = 0; i < _units.Count; i++)
        {
            income += _units[i] != null ? _units[i]._desc.GetIncome(GetOwner(), resource) : 0;
        }
        return income;
    }

    /// <summary>
    /// The army leaves its parent before the owner's OnChangeOwnership runs. Unity's Destroy then
    /// removes the object later in the frame.
    /// </summary>
    public void Destroy()
    {
        transform.SetParent(null);
        if(GetOwner())
            GetOwner().OnChangeOwnership();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Clears each slot whose stack has no lives left, letting heroes resurrect through OnDestroy.
    /// An army left with no stacks is destroyed; otherwise the model is refreshed, because the main
    /// unit may have changed.
    /// </summary>
    public virtual void RemoveDeadUnits()
    {
        for (int i = 0; i < MaxUnitCount; i++)
        {
            if (_units[i] != null && _units[i]._desc.GetLives() <= 0)
            {
                _units[i].OnDestroy(GetOwner());
                _units[i] = null;
            }
        }

        if (GetUnitsCount(null) == 0)
            Destroy();
        else
            UpdateModel();
    }

    /// <summary>
    /// Without a ship, the model is picked from the main unit's faction and name, and nothing
    /// changes if there is no model component or no unit. With a ship, the ship's object becomes
    /// the model.
    /// </summary>
    public void UpdateModel()
    {
        if (_ship == null)
        {
            ModelObjectController model = this.GetComponent<ModelObjectController>();
            UnitStats mainUnit = GetMainUnit();
            if (model == null || mainUnit == null)
                return;
            model.SetModel(mainUnit.UnitFaction, mainUnit.Name);
        }
        else
        {
            SetModel(_ship.gameObject);
        }
    }

    /// <summary>
    /// Leaves the ship on the army's current field, then clears the ship and _model so UpdateModel
    /// rebuilds the look from the main unit.
    /// </summary>
    public void Disembark()
    {
        if (!_ship)
            return;
        _ship.SetField(GetField(), false);
        _ship = null;
        _model = null;
        UpdateModel();
    }

    /// <summary>
    /// A ship-borne army stepping onto a non-water hex disembarks before the base move runs.
    /// </summary>
    public override bool MovingTo(HexagonController hexagon)
    {
        WorldHexagonController whex = hexagon ? hexagon.GetComponent<WorldHexagonController>() : null;
        if (_ship != null && whex && !whex.IsWater())//moving from water to land on ship
            Disembark();
        return base.MovingTo(hexagon);
    }

    public override void OnStartMoving()
    {
        base.OnStartMoving();
    }

    public override void OnEndMoving()
    {
        base.OnEndMoving();
    }

    /// <summary>
    /// Sends news to both players the first time in a turn that the army enters another player's
    /// domain. Own domains and hexes with no domain owner send nothing.
    /// </summary>
    void OnEnterDomain(PlayerController domainOwner)
    {
        PlayerController owner = GetOwner();
        if (domainOwner && domainOwner != owner && !_enteredDomains.Contains(domainOwner.GetIndex()))
        {
            domainOwner.AddNews(Localization.Get("$NEWS_DOMAIN_ENTER_ENEMY", owner), owner, transform);
            owner.AddNews(Localization.Get("$NEWS_DOMAIN_ENTER", domainOwner), domainOwner, transform);
            _enteredDomains.Add(domainOwner.GetIndex());
        }
    }

    void OnLeaveDomain(PlayerController domainOwner)
    {

    }

    public void OnBattleStart()
    {
        foreach (var unit in _units)
        {
            if(unit != null)
                unit._desc.OnBattleStart();
        }
    }

    /// <summary>
    /// The previous hex and the target's occupant are read before base.SetField, which changes Hex.
    /// A null hexagon returns false right after the base call.
    /// </summary>
    public override bool SetField(GameObject hexagon, bool ignoreMovingOn = false)
    {
        WorldHexagonController prev = Hex ? Hex.GetComponent<WorldHexagonController>() : null;
        WorldHexagonController hex = hexagon ? hexagon.GetComponent<WorldHexagonController>() : null;
        GameObjectController obj = hex ? hex.OccupiedBy : null;
        bool res = base.SetField(hexagon, ignoreMovingOn);
        if (!hexagon)
            return false;
        WorldMapController wmap = hex.GetWorldMap();
        PlayerController player = GetOwner();
        if (player && !player.IsIndependents())
        {
            // Visibility and domain-entry news apply only to non-independent owners.
            wmap.SetVisibility(player, hex, GetVisibleDistance(), player.IsHuman());
            if (prev && prev.GetDomainOwner() != hex.GetDomainOwner())
            {
                OnEnterDomain(hex.GetDomainOwner());
            }
        }
        GameController game = GameController.GetInstance();
        // The map editor has no game to offer battles or fire triggers.
        if(GetOwner() != null && game != null)
        {
            WorldUIController ui = game._ui.GetComponent<WorldUIController>();
            // Uses the occupant when there is one, else the hex's guard. An occupant that is not
            // an army yields null here, so the guard is then not consulted.
            ArmyController against = obj != null ? obj.GetComponent<ArmyController>() : hex.GuardedBy;
            // A battle offer or a fired trigger stops the current UI action and forces a true
            // result.
            if (against && against.GetOwner() != GetOwner())
            {
                ui.StopAction();
                ui.WantToBattle(this, against, prev);
                res = true;
            }
            if (hex.CheckTriggersOnMove(this))
            {
                ui.StopAction();        
                res = true;
            }
        }
        return res;
    }

    /// <summary>
    /// Ignores out-of-range indices and empty slots.
    /// </summary>
    public void ActivateUnit(int index, bool active)
    {
        if (index >= 0 && index < _units.Count && _units[index] != null)
            _units[index]._isActive = active;
    }

    /// <summary>
    /// Finds the slot by reference, so null or a stack from another army changes nothing.
    /// </summary>
    public void ActivateUnit(ArmyUnit unit, bool active)
    {
        int index = unit != null ? _units.FindIndex(u => u == unit) : -1;
        if(index >= 0)
            _units[index]._isActive = active;
    }

    public void ActivateAll()
    {
        foreach (var unit in _units)
        {
            this.ActivateUnit(unit, true);
        }
    }

    /// <summary>
    /// Leaves only the given stack active; passing null deactivates every stack.
    /// </summary>
    public void DeactivateOthers(ArmyUnit unit)
    {
        foreach (var entry in _units)
        {
            if(entry == null)
                continue;
            entry._isActive = entry == unit;
        }
    }

    public bool SomeActive()
    {
        foreach(var unit in _units)
        {
            if (unit != null && unit._isActive)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Empty slots count as active, so an army with no stacks is all active.
    /// </summary>
    public bool AllActive()
    {
        foreach (var unit in _units)
        {
            if (unit != null && !unit._isActive)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Moves inactive stacks into a new army on the same hex, keeping their slot positions. Returns
    /// null when every stack is active.
    /// </summary>
    public ArmyController SplitByActive()
    {
        if (AllActive())
            return null;
        List<UnitStats> others = new List<UnitStats>();
        for (int i = 0; i < ArmyController.MaxUnitCount; i++)
        {
            ArmyUnit unit = _units[i];
            if (unit != null && !unit._isActive)
            {
                others.Add(unit._desc);
                _units[i] = null;
            }
            else
                others.Add(null);
        }        
        UpdateModel();
        ModelObjectController model = this.GetComponent<ModelObjectController>();
        // Takes this army's model off the hex, then places the new army built from the inactive
        // stacks on that hex.
        HexagonController thex = model.Hex;
        model.SetField(null, false);
        ArmyController army = ArmyController.CreateNew(others, thex, GetOwner());
        WorldUIController.EventOnArmyChanged();
        return army;
    }

    public override bool CanBeJoinedBy(GameObjectController obj)
    {
        ArmyController arm = obj != null ? obj.GetComponent<ArmyController>() : null;
        return arm != null && arm.GetOwner() == GetOwner() && CanAbsorb(arm);
    }

    public bool HasUnit(string unitName)
    {
        return _units.Exists(unit => unit != null && unit._desc != null && unit._desc.Name == unitName);
    }

    public bool IsFull()
    {
        return GetUnitsCount(null) == MaxUnitCount;
    }

    /// <summary>
    /// Counts current stacks plus each active incoming stack that has no equal-type stack here.
    /// With 4 stacks here and 3 active incoming stacks, one of them matching, the count is 6, which
    /// still fits.
    /// </summary>
    public bool CanAbsorb(ArmyController tgtArmy)
    {
        int numUnits = GetUnitsCount(null);
        foreach (var tUnit in tgtArmy.GetUnits())
        {
            if (tUnit == null || !tUnit._isActive)
                continue;
            if (!_units.Exists(u => u != null && UnitStats.EqualType(u._desc, tUnit._desc)))
                numUnits++;
        }
        return numUnits <= MaxUnitCount;
    }

    /// <summary>
    /// Human owners get a modal when absorbing fails. On success, active source stacks are merged
    /// or slotted through AddUnit and removed from the source.
    /// </summary>
    public bool AbsorbArmy(ArmyController srcArmy)
    {
        if (!CanAbsorb(srcArmy))
        {
            if (GetOwner().IsHuman())
                Modals.Open(EventWindow.Create(Localization.Get("$GUI_MODAL_JOIN_ARMIES"), Localization.Get("$GUI_MODAL_JOIN_ARMIES_UNABLE")));
            return false;
        }
        for (int i = 0; i < MaxUnitCount; i++)
        {
            if (srcArmy._units[i] == null || !srcArmy._units[i]._isActive)
                continue;
            AddUnit(srcArmy._units[i]._desc); //if this unit was added to some another army, not the first one
            srcArmy._units[i] = null;
        }
        UpdateModel();
        HexagonController thex = Hex;
        // Takes the army off its hex and puts it back with ignoreMovingOn set, so SetField's
        // visibility, battle and trigger handling run again for the merged army.
        SetField(null, false);
        SetField(thex != null ? thex.gameObject : null, true);
        // The source army is destroyed only when nothing is left; its inactive stacks keep it
        // alive.
        if(srcArmy.GetUnitsCount(null) == 0)
        {
            srcArmy.SetField(null, false);
            srcArmy.transform.SetParent(null);
            Destroy(srcArmy.gameObject);
        }
        WorldUIController.EventOnArmyChanged();
        return true;
    }

    /// <summary>
    /// Builds the army from the prefab, fills its slots and sets the owner, which registers it and
    /// may add a cursor. It then refreshes the model and places the army through
    /// EventController.OnUnitMoved when a hex is given.
    /// </summary>
    public static ArmyController CreateNew(List<UnitStats> units, HexagonController hex, PlayerController player)
    {
        GameObject obj = UnityHelper.CreatePrefab("worldMap/armies/armyPrefab", null);
        ArmyController arm = obj.GetComponent<ArmyController>();
        arm.SetUnits(units);
        arm.SetOwner(player);
        arm.UpdateModel();
        if(hex != null)
            EventController.OnUnitMoved(arm, hex, true);
        return arm;
    }

    public override void Serialize(XmlWriter writer)
    {
        writer.WriteStartElement("army");
        base.Serialize(writer);
        // A boarded ship is the army's model, not a map resource, so the army saves it.
        if (_ship)
            writer.WriteAttributeString("ship", _ship.GetMoves().ToString());
        foreach (var unit in _units)
        {
            if (unit == null)
            {
                writer.WriteElementString("none", string.Empty);
                continue;
            }
            unit._desc.Serialize(writer);
        }
        writer.WriteEndElement();
    }

    // Deserialize moves the facing to the model, so the army's and the model's turns add up.
    protected override float GetRotation()
    {
        return (base.GetRotation() + (_model ? _model.transform.localRotation.eulerAngles.y : 0f)) % 360f;
    }

    public override void Deserialize(XmlNode node, MapController map)
    {
        base.Deserialize(node, map);
        // Makes one slot per child node in order. An unknown faction and type prints an error and
        // leaves that slot null.
        _units = new List<ArmyUnit>();
        foreach (XmlNode child in node.ChildNodes)
        {
            ArmyUnit unit = null;
            if (child.Name != "none")
            {
                string faction = XmlHelper.GetAttr(child, "faction");
                string type = XmlHelper.GetAttr(child, "type");
                UnitStats stats = UnitStats.Create(faction, type);
                if(stats != null)
                {
                    unit = new ArmyUnit(stats, true);
                    unit._desc.Deserialize(child);
                }
                else
                    print("Error: unit not found. Faction:" + faction + " type:" + type);
            }
            _units.Add(unit);
        }
        if (XmlHelper.HasAttr(node, "ship"))
        {
            _ship = ShipController.Create(null);
            // Rebuilds the ship's remaining moves as max minus the saved value: a maximum of 8
            // with 5 saved exhausts 3.
            _ship.Exhaust(_ship.GetMaxMoves() - XmlHelper.GetAttrInt(node, "ship"));
        }
        UpdateModel();
        if (_model)
        {
            // Resets the army's own rotation and puts the saved rotation on the model, which
            // GetRotation adds back.
            transform.localRotation = Quaternion.identity;
            _model.transform.localRotation = Quaternion.AngleAxis(XmlHelper.GetAttrFloat(node, "rotation"), Vector3.up);
        }
    }
}

/*
 * Wraps a UnitStats in a battle unit that tracks its own action and movement points, plays
 * animations and effects, and forwards battle events to the unit's passive abilities. Stat queries
 * go to _stats, but the point counters live here. Refresh resets the counters to the maxima, and
 * Exhaust, ExhaustByDefense and ExhaustByAttack spend them. RemovePassive shifts the counters when
 * a passive changes a maximum. CreateNew builds a unit, runs each passive's OnCreate and only then
 * calls Refresh. Turn hooks branch on whether the given player owns the unit, and Damage runs
 * OnDeath once the stats report the unit dead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Unit active in battle - contains unit info stats + hp + battle abilities
/// </summary>
public class BattleUnitController : MovingUnitController
{
    public UnitStats _stats;

    /// <summary>
    /// Kept as a float so that movement can use up a fraction of an action point. CreateNew
    /// replaces the starting 2 through Refresh.
    /// </summary>
    private float _actionPoints = 2;
    private int _movementPoints;

    private BattleUnitCursor _cursor;

    private GameUIController.EventHandler _onAttackCallback;
    private float _lastDamageTime;
    private AudioSource _walkSound;

    #region Enchantments
    /// <summary>
    /// Live enchantment effects keyed by the effect event name. CreateFx fills an entry, and
    /// RemoveFx destroys it and drops it.
    /// </summary>
    Dictionary<string, FX.Enchantment> _enchantments = new Dictionary<string, FX.Enchantment>();
    #endregion

    public BattleUnitController()
    {
    }

    #region Accessors
    public virtual UnitStats GetUnitStats()
    {
        return _stats;
    }
    public void SetUnitStats(UnitStats stats)
    {
        _stats = stats;
    }

    public override int Defense()
    {
        return _stats.Defense();
    }
    public override int Moves
    {
        get { return _movementPoints; }
    }
    public override int GetMaxMoves()
    {
        return _stats.GetMaxMoves();
    }
    public override int GetLives()
    {
        return _stats.GetLives();
    }
    public override int GetMaxLives()
    {
        return _stats.GetMaxLives();
    }
    public int GetMaxActionPoints()
    {
        return _stats.GetMaxActionPoints();
    }

    /// <summary>
    /// Projects how many action points remain after additionalMovement more steps. It only acts
    /// when more than one point is left. Each step costs maxActionPoints / moves, where an even max
    /// move count is raised by one, and the result never falls below 1. Example: 2 points, 4 max
    /// moves (used as 5), 2 max action points. One step gives 2 - 2/5 = 1.6. Three steps give 2 -
    /// 6/5 = 0.8, which is clamped to 1.
    /// </summary>
    private float CalcActionPointsLeft(int additionalMovement = 0)
    {
        var actionPoints = _actionPoints;
        if (actionPoints > 1)
        {
            var moves = GetMaxMoves();
            // An even count, including 0, becomes odd, so the divisor is at least 1 for any
            // non-negative max move count.
            if (moves % 2 == 0) moves++;

            if (moves > 0)
            {
                actionPoints -= (float)(GetMaxActionPoints() * additionalMovement) / moves;
            }

            if (actionPoints < 1)
                actionPoints = 1;
        }

        return actionPoints;
    }

    public int GetActionPoints(int additionalMovement = 0)
    {
        // Rounds up, so the 1.6 from the example above reads as 2.
        return Mathf.CeilToInt(CalcActionPointsLeft(additionalMovement));
    }

    public bool CanAttack()
    {
        return _actionPoints > 0;
    }

    public bool CanMove()
    {
        // Without a hex the cost is 0, so any non-negative movement counts as enough.
        return _movementPoints >= (_hex != null ? _hex.MoveCost(_stats) : 0);
    }

    public override bool Exhaust(int movePoints)
    {
        _movementPoints -= movePoints;
        // Starts from the action points held before this call. Once they are 1 or less, further
        // moves leave them unchanged.
        _actionPoints = CalcActionPointsLeft(movePoints);
        return base.Exhaust(movePoints);
    }

    /// <summary>
    /// Exhaust unit at attack
    /// </summary>
    public void ExhaustByAttack()
    {
        // Ends the unit's activity. Both counters stay at zero until Refresh.
        _actionPoints = 0;
        _movementPoints = 0;
    }

    public void ExhaustByDefense()
    {
        // Costs one action point plus the movement share of one action point, floor(maxMoves /
        // maxActionPoints). With 5 max moves and 2 max action points that share is 2. Movement is
        // clamped so it never goes negative.
        _actionPoints--;
        _movementPoints -= Mathf.FloorToInt(GetMaxMoves() / (1.0f * GetMaxActionPoints()));
        if (_movementPoints < 0)
            _movementPoints = 0;
    }

    public void SetMoves(int value)
    {
        _movementPoints = value;
    }

    public void SetActionPoints(int value)
    {
        _actionPoints = value;
    }

    public override int CalcRealDamage(int damage, DamageType type)
    {
        return _stats.CalcRealDamage(damage, type);
    }

    public override bool HasPassive<T>()
    {
        return _stats.HasPassive<T>();
    }

    public bool IsActive()
    {
        return CanMove() && CanAttack();
    }

    public override UnitStats.Movement GetMovementType()
    {
        return _stats.GetMovementType();
    }

    public override bool CanPassThrough(MovingUnitController unit)
    {
        // unit is the one trying to move through this unit. If it has no BattleUnitController,
        // neither rule below applies and the answer is false.
        var attacker = unit.GetComponent<BattleUnitController>();
        UnitStats.Type targetType = GetUnitStats().GetUnitType ();

        // Pass wall gives the ability to pass through fortification
        if (attacker && attacker.HasPassWallOrFlying())
        {
            return true;
        }

        // Trample
        if (attacker && attacker.HasPassive<TrampleAbility>() && attacker.GetOwner() != GetOwner() && targetType != UnitStats.Type.FORTIFICATION)
        {
            // Trample lets an attacker through units of another owner only, and never through a
            // fortification.
            return true;
        }

        return false;
    }
    public bool HasPassWallOrFlying()
    {
        return _stats.HasPassive<PassWallAbility>() || GetMovementType() == UnitStats.Movement.FLYING;
    }
    #endregion

    public GameObject GetModel()
    {
        return _model;
    }
    public UnitAdapter GetAdapter()
    {
        return _model.GetComponent<UnitAdapter>();
    }

    private void Start()
    {
    }

    #region Effects
    public void OnAttackCallback()
    {
        // Runs the callback stored by the last PlayAttack. It stays stored, so calling this again
        // runs it again.
        if (_onAttackCallback != null)
        {
            _onAttackCallback();
        }
    }

    #region Fx
    void CreateFx(string eventName)
    {
        var effect = _stats.GetEffect(eventName);
        if (effect == null)
            return;

        // Only effects whose first part is "enchantment" create anything here. Other effect kinds
        // are ignored.
        if (effect.First == "enchantment")
        {
            // Stored under the event name so RemoveFx can find it. For example, PlayRessurect
            // removes the "onDeath" enchantment that PlayDeath created.
            _enchantments[eventName] = FX.Enchantment.Create(this, effect.Second);
        }
    }

    void RemoveFx(string eventName)
    {
        if (!_enchantments.ContainsKey(eventName))
            return;

        _enchantments[eventName].Destroy();
        _enchantments.Remove(eventName);
    }

    #endregion


    public void PlayAttack(string animationName, GameUIController.EventHandler onAttackCallback = null)
    {
        // MeeleAttackAction deals its damage, and RangedAttackAction fires its projectile, only
        // when OnAttackCallback runs this callback.
        _onAttackCallback = onAttackCallback;
        _animator.SetTrigger(animationName);
    }

    public void PlayAttack(GameUIController.EventHandler onAttackCallback = null)
    {
        PlayAttack("Attack", onAttackCallback);
    }

    public void PlayAbility(GameUIController.EventHandler onAttackCallback = null)
    {
        PlayAttack("Ability1", onAttackCallback);
    }

    public override void PlayBlock()
    {
        TitleManager.CreateMessage(_stats.Title + " block attack.", GetOwner());
        _animator.SetTrigger("Blocked");
    }

    public override void PlayHitted()
    {
        _animator.SetTrigger("Hitted");
    }

    public override void PlayDeath()
    {
        GetCollider().enabled = false;
        _animator.SetTrigger("Die");
        CreateFx("onDeath");

        if (_cursor)
        {
            _cursor.Hide();
        }
    }

    public virtual void PlayRessurect()
    {
        GetCollider().enabled = true;
        _animator.SetBool("Die", false);
        _animator.SetTrigger("Ressurect");
        RemoveFx("onDeath");

        if (_cursor)
        {
            _cursor.Show();
        }
    }

    public void SetCursorColor(Color color)
    {
        if (_cursor)
        {
            _cursor.SetColor(color);
        }
    }

    public virtual bool ExcludeFromWinCheck()
    {
        return false;
    }

    public override Ability MainAttackAbility
    {
        get {
            return _stats.MainAttackAbility;
        }
    }
    #endregion

    protected override bool NeedFlag()
    {
        return false;
    }

    private void CreateDamageEffect(int value, int lives=0)
    {
        // Keeps damage numbers at least 0.25 s apart. Two hits at time t show at t and t + 0.25,
        // and a third shows at t + 0.5.
        float time = Mathf.Max(Time.time, _lastDamageTime + 0.25f);
        StartCoroutine(CreateDamageEffect(value, lives, time - Time.time));
        _lastDamageTime = time;
    }

    private IEnumerator CreateDamageEffect(int value, int lives, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Negative values (damage) are red, and zero or positive values (healing) are green.
        Color color = value < 0 ? new Color(1f, 0.09803922f, 0.09803922f) : new Color(0.1372549f, 0.8235294f, 0.09803922f, 1f);
        FX.DamageEffectController.Create(this, value, lives, color);
    }

    #region Heal

    public void Heal(int value)
    {
        // Healing goes through CalcRealDamage with the Magic type, so the unit's magic damage
        // rules also scale the amount healed.
        value = CalcRealDamage(value, DamageType.Magic);
        _stats.Heal(value);
        CreateDamageEffect(value);
    }
    #endregion


    #region Passive abilities
    public override void OnStartMoving()
    {
        base.OnStartMoving();
        foreach (var passive in _stats.Passives)
        {
            passive.OnStartMoving();
        }
    }

    public override void OnEndMoving()
    {
        base.OnEndMoving();
        foreach (var passive in _stats.Passives)
        {
            passive.OnEndMoving();
        }
    }

    public PassiveAbility AddPassive(PassiveAbility pAbi)
    {
        // PassiveAdd may return null, and then nothing is initialised and null is returned.
        // Otherwise the returned instance, not pAbi, gets OnCreate.
        var newAbi = _stats.PassiveAdd(pAbi);
        if (newAbi != null)
        {
            newAbi.OnCreate(this);
        }

        return newAbi;
    }

    public void RemovePassive(PassiveAbility pAbi)
    {
        if (ErrorLogUploader.AssertFail(pAbi != null, "Ability to remove is null"))
            return;

        // The maxima are sampled before and after the removal so the current counters move by the
        // same amount. For example, losing a +1 move passive takes max moves from 5 to 4 and
        // current moves from 3 to 2.
        int oldMovePoints = GetMaxMoves();
        int oldActionPoints = GetMaxActionPoints();

        _stats.PassiveRemove(pAbi);
        pAbi.OnDestroy(this);

        if (oldMovePoints != GetMaxMoves())
        {
            _movementPoints += GetMaxMoves() - oldMovePoints;
        }
        if (oldActionPoints != GetMaxActionPoints())
        {
            _actionPoints += GetMaxActionPoints() - oldActionPoints;
        }
    }

    public void RemovePassiveWithSource(IPassiveSource source)
    {
        // Iterates from the end so that removals through RemovePassive do not shift the indices
        // still to be visited.
        for (int i = _stats.Passives.Count - 1; i >= 0; i--)
        {
            var passive = _stats.Passives[i];
            if (passive._source == source)
                RemovePassive(passive);
        }
    }

    public List<PassiveAbility> GetPassives()
    {
        return _stats.Passives;
    }

    public void RemoveBattlePassives()
    {
        for (int i = _stats.Passives.Count - 1; i >= 0; i--)
        {
            var passive = _stats.Passives[i];
            if (passive.IsBattlePassive())
                RemovePassive(passive);
        }
    }
    #endregion

    #region Battle
    public void OnDeath()
    {
        foreach (var pas in _stats.Passives)
        {
            pas.OnDeath(this);
        }

        BattleHexagonController battleHex = null;

        // Set corpse
        if (Hex)
        {
            battleHex = Hex.GetComponent<BattleHexagonController>();
            // Frees the hex at once, so it no longer counts as occupied while the death animation
            // plays.
            battleHex.OccupiedBy = null;
        }

        // Read before RemoveBattlePassives, which could remove a NoCorpseAbility granted during
        // battle.
        var createCorpse = !_stats.HasPassive<NoCorpseAbility>();
        RemoveBattlePassives();
        PlayDeath();

        // A unit that stands on a hex and lacks NoCorpseAbility stays there as a corpse. Any other
        // unit is destroyed 2 seconds after the death animation is triggered.
        if (battleHex != null && createCorpse)
            battleHex.AddCorpse(this);
        else
            UnityEngine.Object.Destroy(gameObject, 2.0f);

        // Hide unit UI
        var gameUI = GameController.GetInstance();
        // Deselects the unit if the battle UI currently has it selected.
        if (gameUI && gameUI._battleUI && this == gameUI._battleUI.SelectedUnit())
        {
            gameUI._battleUI.SelectUnit(null);
        }

    }

    public override bool Damage(int damage)
    {
        // An already dead unit ignores further damage and returns true without reaching
        // base.Damage.
        if (IsDead())
            return true;

        // _count is read before and after the hit, so the damage popup also shows how many lives
        // were lost.
        int oldLives = _stats._count;
        _stats.Damage(damage);
        if (IsDead())
            OnDeath();
        else
            PlayHitted();

        CreateDamageEffect(-damage, oldLives - _stats._count);

        return base.Damage(damage);
    }

    public void Refresh()
    {
        _movementPoints = GetMaxMoves();
        _actionPoints = GetMaxActionPoints();
    }

    public override bool SetField(GameObject hexagon, bool ignoreMovingOn = false)
    {
        bool res = base.SetField(hexagon, ignoreMovingOn);
        foreach (var pas in _stats.Passives)
        {
            pas.OnSetField(this, hexagon != null ? hexagon.GetComponent<HexagonController>() : null);
        }

        return res;
    }

    public virtual void OnBattleStart()
    {
		// Iterates over a copy so a callback that adds or removes passives does not change the
		// list being walked.
		var currentPassives = new List<PassiveAbility>(_stats.Passives);
		foreach (var pas in currentPassives)
        {
            pas.OnBattleStart(this);
        }
    }

    public virtual void OnNewRound()
    {
        var currentPassives = new List<PassiveAbility>(_stats.Passives);
        foreach (var pas in currentPassives)
        {
            pas.OnNewRound(this);
        }
    }

    public virtual void OnNewTurn(PlayerController player)
    {
        // Own turn
        if (player == GetOwner())
        {
            // Movement carried above the maximum is clamped back at the start of the owner's turn.
            _movementPoints = Mathf.Min(_movementPoints, GetMaxMoves());
            if (_cursor)
                _cursor.NewTurn();   
        }

        var currentPassives = new List<PassiveAbility>(_stats.Passives);
        foreach (var pas in currentPassives)
		{
			if (player == GetOwner())
            {
                pas.OnNewTurn(this);
            }
			else
            {
                pas.OnNewEnemyTurn(player, this);
            }
        }
    }

    public virtual void EndTurn(PlayerController player)
    {
        if (player == GetOwner())
        {
            // Points are refilled as the owner's turn ends, so they are already full when the next
            // own turn starts. OnNewTurn then only clamps movement.
            Refresh();
            Cancel();

            if (_cursor)
                _cursor.EndTurn();   
        }

        // Walks the live list backwards, so an end-of-turn callback that removes its own passive
        // does not make the loop skip another.
        for (int i=_stats.Passives.Count-1; i>=0; i--)
		{
			if (player == GetOwner())
			{
				_stats.Passives[i].OnEndTurn(this);
			}
			else
			{
				_stats.Passives[i].OnEndEnemyTurn(player, this);
			}
		}
    }
    #endregion

    #region Factory
    public static BattleUnitController CreateNew(UnitStats stats, HexagonController hex, PlayerController player)
    {
        // Returns null when stats or owner is missing. hex is dereferenced below, so it must be
        // set.
        if (stats == null || player == null)
            return null;

		// Created under the owner's _battleUnits object and named after the unit.
		BattleUnitController unit = UnityHelper.CreateObject<BattleUnitController>(player._battleUnits, stats.Name);
        unit._stats = stats;
        unit.SetModel(stats.UnitFaction, stats.Name);
        unit.SetField(hex.gameObject);
        unit.SetOwner(player);

        // OnCreate runs on a copy of the list in case it changes the passives.
        var abis = new List<PassiveAbility>(unit._stats.Passives);
        foreach (var abi in abis)
            abi.OnCreate(unit);
        // After OnCreate, whose move and action point bonuses the maxima already hold.
        unit.Refresh();

        // Human players' units get a green cursor, and all others a red one.
        var color = player.IsHuman() ? Config.Colors.Green : Config.Colors.Red;
        unit._cursor = BattleUnitCursor.Create(unit, color);

        return unit;
    }
    #endregion
}

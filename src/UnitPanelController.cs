/*
 * Drives the battle panel for one unit. Awake caches child widgets and gives each bar its own
 * material. SetUnit binds the unit and UI, loads the icon, seeds the animated bar values, rebuilds
 * the enchantment icons and sets the cancel button. Update refreshes the numbers every frame,
 * eases the bars toward them and redraws the action-point slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnitPanelController : PanelController
{
    public Image _image;
    public Text _count;
    
    Transform _enchantments;
    List<Image> _actions;
    GameObject _cancelButton;

    Material _lifeBar;
    Text _lives;
    Text _livesMax;
    float _livesLast;

    Material _moveBar;
    Text _movement;
    Text _movementMax;
    float _movementLast;

    bool _hasMana;

    BattleUIController _ui;
    BattleUnitController _unit; 

    public override void Awake()
    {
        base.Awake();

        Transform bars = transform.Find("bars/lives");
        Image lifeBar = bars.Find("bar").GetComponent<Image>();
        _lives = bars.Find("value").GetComponent<Text>();
        _livesMax = bars.Find("max").GetComponent<Text>();

        bars = transform.Find("bars/movement");
        Image moveBar = bars.Find("bar").GetComponent<Image>();
        _movement = bars.Find("value").GetComponent<Text>();
        _movementMax = bars.Find("max").GetComponent<Text>();

        // Cloning the materials means setting _progress affects only these two bars and not other
        // images that share the material.
        _lifeBar = new Material(lifeBar.material);
        lifeBar.material = _lifeBar;

        _moveBar = new Material(moveBar.material);
        moveBar.material = _moveBar;

        _enchantments = transform.Find("enchantments");
        _cancelButton = transform.Find("cancel").gameObject;

        Transform actions = transform.Find("actions");
        _actions = new List<Image>();

        foreach (Transform action in actions)
        {
            _actions.Add(action.Find("icon").GetComponent<Image>());
        }
    }

    public void SetUnit(BattleUnitController battleUnit, BattleUIController ui)
    {
        _unit = battleUnit;
        _ui = ui;

        _image.sprite = UnityHelper.LoadSprite("icons/units/" + _unit._stats.Name);

        // Seeding with current values keeps the bars from animating out of the previous unit's
        // numbers.
        _movementLast = _unit.Moves;
        _livesLast = _unit.GetLives();

        UnitStats s = _unit.GetUnitStats();
        _hasMana = (s.GetMaxMana() != 0);

        // Old icons are destroyed at the end of the frame.
        foreach (Transform item in _enchantments)
        {
            Destroy(item.gameObject);
        }

        foreach (PassiveAbility passive in s.Passives)
        {
            PassiveAbility.Priority priority = passive._source.GetPriority();

            // Only spell and fortification passives get an enchantment icon.
            if (priority == PassiveAbility.Priority.Spell || priority == PassiveAbility.Priority.Fortification)
            {
                UnitEnchantmentItem.Create(passive, _enchantments);
            }
        }

        // Cancel appears only for a unit owned by the current player when that player is human.
        bool showCancel = ( _unit.GetOwner() == ui.CurrentPlayer() && ui.CurrentPlayer().Type() == PlayerController.PlayerType.Human );
        _cancelButton.SetActive(showCancel);
    }

    public BattleUnitController GetUnit() { return _unit; }

    public void OnCancelUnit()
    {
        _ui.Cancel();
    }

    public void OnShowExtendedInfo()
    {
        _ui.ShowUnitExtendedInfo(_unit.GetUnitStats());
    }

    // Called when player select ability from the panel
    public void SelectAbility(Ability ability)
    { 
    }

    void UpdateActionPoints()
    {
        int index = 0;
        int actionPoints = _unit.GetActionPoints(0);
        int maxPoints = _unit.GetMaxActionPoints();

        foreach (Image icon in _actions)
        {
            // Slots past the maximum are hidden, and the rest are white up to the current points.
            // With a max of 3 and 1 point, slot 0 is white, slots 1 and 2 are dark, and later
            // slots are hidden.
            icon.transform.parent.gameObject.SetActive(index < maxPoints);
            icon.color = index < actionPoints ? Color.white : new Color(0.21568628f, 0.1764706f, 0.29411766f);
            index++;
        }
    }

    void Update()
    {
        // Unity's null check also covers a destroyed unit.
        if (!_unit) return;

        int lives = _unit.GetLives();
        int maxLives = _unit.GetMaxLives();
        int moves = _unit.Moves;
        int maxMoves = _unit.GetMaxMoves();

        _lives.text = lives.ToString();
        _livesMax.text = maxLives.ToString();
        _movement.text = moves.ToString();
        _movementMax.text = maxMoves.ToString();

        float signLife = _livesLast >= lives ? -1f : 1f;
        // Max with the target lets the bar fall 10 units per second but never below it. Going from
        // 20 to 15 with a 0.1 s frame gives 19, reaching 15 after 0.5 s. A rise jumps straight to
        // the new value.
        _livesLast = Mathf.Max(_livesLast + Time.deltaTime * 10f * signLife, lives);

        float signMove = _movementLast >= moves ? -1f : 1f;
        _movementLast = Mathf.Max(_movementLast + Time.deltaTime * 10f * signMove, moves);

        // The shader receives the eased fraction of the maximum.
        _lifeBar.SetFloat("_progress", _livesLast / maxLives);
        _moveBar.SetFloat("_progress", _movementLast / maxMoves);

        UnitStats s = _unit.GetUnitStats();

        // The count is hidden for a single-model unit.
        _count.gameObject.SetActive(s.GetCount() > 1);
        _count.text = s.GetCount().ToString();

        UpdateActionPoints();
    }
}

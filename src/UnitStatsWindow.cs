/*
 * Modal window showing a unit's stats: portrait, lives and moves bars, attack, defense, magic
 * resistance, attack and movement type icons, a faction or hero label, and passive abilities. For
 * heroes it adds level, an experience bar and artifacts. Create builds the window from its prefab,
 * gives each bar its own material, fills it through SetUnit, and stores the callback and whether
 * the window may be closed. SetUnit can be called again later; its helpers clear old ability and
 * artifact slots before refilling them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UnitStatsWindow : CallbackWindow
{
    /// <summary>
    /// One bar: current value text, maximum text, and an Image whose material takes a _progress
    /// fraction. _bars holds lives at 0, moves at 1 and hero experience at 2.
    /// </summary>
    [System.Serializable]
    public struct UIStats
    {
        public Text _value;
        public Text _valueMax;
        public Image _bar;
    }

    public Image _image;
    public Text _lives;
    public Text _attack;
    public Text _defense;
    public Text _magicResist;
    public Image _moveTypeIcon;
    public Image _attackTypeIcon;
    public Image _label;
    public Transform _abilities;
    public Transform _artifacts;
    public GameObject _experience;
    public GameObject _level;
    public Text _levelText;

    public List<UIStats> _bars;
    public Text _raycastBlocker;

    UnitStats _unit;

    const int ArtifactSlots = 4;

    public static UnitStatsWindow Create(UnitStats unit, Callback callback = null, bool breakable = true)
    {
        var window = ModalWindow.CreateModal<UnitStatsWindow>("unitStatsWindowPrefab");

        foreach (UIStats bar in window._bars) {
            Image image = bar._bar;
            // A material copy per bar keeps each bar's _progress independent of the others.
            image.material = new Material(image.material);
            image.material.SetFloat("_withAlpha", 1.0f);
        }

        window.SetUnit(unit);
        // The callback is added even when it is null.
        window._callbacks.Add(callback);
        window._breakable = breakable;

        return window;
    }

    void SetAbilities(UnitStats unit)
    {
        // index counts filled slots across both loops. Locked passives therefore follow the base
        // passives in the remaining slots, and any beyond the slot count are dropped.
        int index = 0;
        Transform slots = _abilities.Find("slots");

        foreach (Transform slot in slots)
            UnityHelper.DestroyChildren(slot);

        var passives = unit.Passives;
        foreach (var passive in passives) {
            // Only passives that are visible in the GUI and come from a source of Base priority
            // are listed.
            if (!passive.VisibleInGui() || passive._source.GetPriority() != PassiveAbility.Priority.Base)
                continue;
            if (index >= slots.childCount)
                break;
            Modal.AbilityItem.Create(slots.GetChild(index), passive, 0);
            index ++;
        }

        // locked passives
        var hero = unit as HeroStats;
        if (hero == null) return;

        var lockedPassives = hero.GetLockedPassives();
        foreach (var lockedPassive in lockedPassives) {
            if (index >= slots.childCount)
                break;
            // Each locked entry is a pair: First is passed to the item as its third argument and
            // Second is the passive.
            Modal.AbilityItem.Create(slots.GetChild(index), lockedPassive.Second, lockedPassive.First);
            index ++;
        }
    }

    void SetArtifacts(HeroStats hero)
    {
        Transform slots = _artifacts.Find("slots");
        var artifacts = hero.GetArtifacts();

        // Clears slots left over from an earlier SetUnit call, as SetAbilities does.
        foreach (Transform slot in slots)
            UnityHelper.DestroyChildren(slot);

        // At most four artifacts are shown, in list order, stopping at the first missing or null
        // entry.
        for (int index = 0; index < ArtifactSlots; index ++) {
            Artifact artifact = artifacts.Count > index ? artifacts[index] : null;
            if (artifact == null)
                break;
            Modal.ArtifactItem.Create(slots.GetChild(index), artifact, 0, null);
        }
    }

    public void SetUnit(UnitStats unit)
    {
        // A null unit leaves the window showing whatever it showed before.
        if (unit == null)
            return;

        _unit = unit;

        _mainText.text = unit.Title;

        _image.sprite = Resources.Load("images/units/" + unit.Name, typeof(Sprite)) as Sprite;
        // The portrait is sized to the sprite's rect; when no sprite loads, the previous size
        // stays.
        if (_image.sprite)
            _image.transform.GetComponent<RectTransform> ().sizeDelta = _image.sprite.rect.size;

        _bars[0]._value.text = unit.GetLives().ToString();
        _bars[0]._valueMax.text = "/" + unit.GetMaxLives().ToString();
        // The fill is current over maximum: 30 of 40 lives gives 0.75.
        _bars[0]._bar.material.SetFloat("_progress", (float)unit.GetLives() / unit.GetMaxLives());

        _bars[1]._value.text = unit.GetMoves().ToString();
        _bars[1]._valueMax.text = "/" + unit.GetMaxMoves().ToString();
        _bars[1]._bar.material.SetFloat("_progress", (float)unit.GetMoves() / unit.GetMaxMoves());

        AttackAbility ability = unit.MainAttackAbility;
        _lives.text = unit.GetMaxLives().ToString();
        // Attack is computed with a context holding only this unit and no target.
        _attack.text = ability.GetAttack(new AttackContext(unit, null, null, false)).ToString();
        _defense.text = unit.Defense().ToString();
        // In percent, as the level-up window shows it.
        _magicResist.text = ((int)(100 * unit.DamageResist(DamageType.Magic))).ToString();

        HeroStats hero = unit as HeroStats;

        _attackTypeIcon.sprite = Resources.Load("icons/other/attack_" + unit.GetAttackType(), typeof(Sprite)) as Sprite;
        _moveTypeIcon.sprite = Resources.Load("icons/other/move_" + unit.GetMovementType().ToString(), typeof(Sprite)) as Sprite;
        // Heroes use the "hero" label; other units use their faction's label.
        _label.sprite = UnityHelper.LoadSprite("gui/labels/" + (hero != null ? "hero" : _unit.UnitFaction));

        SetAbilities(unit);

        // Experience, artifacts and level are visible only for heroes, and the experience bar is
        // filled only for them.
        _experience.SetActive(hero != null);
        _artifacts.gameObject.SetActive(hero != null);
        _level.gameObject.SetActive(hero != null);

        if (hero != null) {
            _levelText.text = hero.Level.ToString();

            // The bar shows progress within the current level. With thresholds 100 and 250 and 160
            // experience, it reads 160/250 and fills (160 - 100) / 150 = 0.4.
            int currentLevelExp = Config.ExperienceForLevel(hero.Level);
            int nextLevelExp = Config.ExperienceForLevel(hero.Level + 1);
            int expForLevel = nextLevelExp - currentLevelExp;

            _bars[2]._value.text = hero.GetExperience().ToString();
            _bars[2]._valueMax.text = "/" + nextLevelExp.ToString();
            _bars[2]._bar.material.SetFloat("_progress", (float)(hero.GetExperience() - currentLevelExp) / expForLevel);

            SetArtifacts(hero);
        }
    }

    /// <summary>
    /// A window created as not breakable ignores destruction requests.
    /// </summary>
    protected override void Destroy()
    {
        if (_breakable)
            base.Destroy();
    }
}

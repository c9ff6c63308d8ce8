/*
 * Registers at startup the builders for battle prefabs, several of them driven by data: a model
 * for each unit and hero in the faction config XML, and a projectile for each name in the attacks
 * list. Units, gates, cursors, effects and titles get an Animator built from named clips through
 * Anim, Clip and Event. A clip may name the clip that follows it and may carry events. Pickable
 * objects get a Target-tagged box collider, and the battle windows reuse Modal with shared helpers
 * for hints, losses and slot rows.
 */
using System;
using System.Xml;
using Modal;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// The battle's prefabs: unit models (states and the animation events the battle waits on),
/// projectiles, cursors, effects, the battle hex, fortification parts and the battle windows.
/// </summary>
public static partial class Prefabs
{
    /// <summary>
    /// Unity calls this at startup as well as Register in the other part of the class; both add to
    /// the same Resources registry.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void RegisterBattle()
    {
        // A model for every unit and hero of the faction files; the attack state of a shooter
        // launches its projectile, that of a fighter lands the blow.
        foreach (string faction in new[] { "elves", "orcs", "undead", "dwarfs", "neutral" })
        {
            // A faction whose config does not load is skipped; units and heroes alike get a
            // builder.
            XmlNode units = XmlHelper.LoadXml("units/" + faction + "/configs");
            if (units != null)
                foreach (XmlNode unit in units.SelectNodes("unit|hero"))
                {
                    // The XPath matches a rangedBonus child whose value is above 0. A bonus of 2
                    // makes a shooter whose Attack clip fires ShotProjectile, while a missing or 0
                    // bonus gives AttackLanded. The flag is a local for each unit, captured by its
                    // builder.
                    bool ranged = unit.SelectSingleNode("rangedBonus[. > 0]") != null;
                    // The path is the faction followed by the unit's name attribute with Model
                    // appended, so name N in elves gives units/elves/NModel.
                    Resources.RegisterPrefab("units/" + faction + "/" + XmlHelper.GetAttr(unit, "name") + "Model", () => Model(ranged));
                }
        }
        // The // XPath takes projectile elements at any depth, and each one's text names both the
        // folder and the prefab.
        foreach (XmlNode projectile in XmlHelper.LoadXml("spells/AttacksList").SelectNodes("//projectile"))
        {
            string name = projectile.InnerText;
            Resources.RegisterPrefab("units/projectiles/" + name + "/" + name + "Prefab", () => {
                var go = Node(name, null);
                // Only the projectile named magic becomes a particle projectile with a smoke
                // child; every other name gets a plain ProjectileController.
                if (name == "magic")
                {
                    go.AddComponent<ParticlesProjectile>();
                    Add<ParticleSystem>("smoke", go.transform);
                }
                else
                    go.AddComponent<ProjectileController>();
                return go;
            });
        }

        Resources.RegisterPrefab("cursors/battleUnitCursor/battleUnitCursorPrefab", () => {
            var go = Node("battleUnitCursor", null, typeof(BattleUnitCursor));
            // Show leads to Shown and Hide to Hidden. Here only Hidden names itself as its next
            // clip, whereas the active cursor below does that for Shown.
            Anim(go, Clip("Shown", 1f), Clip("Show", 0.2f, "Shown"), Clip("Hide", 0.2f, "Hidden"), Clip("Hidden", 1f, "Hidden"));
            Add<MeshRenderer>("bar", go.transform);
            var count = Node("count", go.transform).transform;
            for (int i = 0; i < 3; i++)
                Add<SpriteRenderer>("digit" + i, count);
            return go;
        });
        Resources.RegisterPrefab("cursors/activeCursor/activeCursorPrefab", () => {
            var go = Node("activeCursor", null, typeof(ActiveCursor));
            Anim(go, Clip("Hidden", 1f), Clip("Show", 0.2f, "Shown"), Clip("Shown", 1f, "Shown"), Clip("Hide", 0.2f));
            return go;
        });
        // The target cursor's Show names no next clip; the wrong cursor's shorter Show moves on to
        // End.
        Resources.RegisterPrefab("cursors/targetCursor/targetCursorPrefab", () => Cursor<TargetCursor>(1f, null));
        Resources.RegisterPrefab("cursors/wrongCursor/wrongCursorPrefab", () => Cursor<WrongCursor>(0.5f, "End"));

        // Effects the data names (spell, passive and attack effects) and the damage numbers.
        foreach (string name in new[] { "heal", "shield", "thunderDamage", "slash" })
        {
            // Each named effect gets two builders: a one-shot effect and an enchantment whose
            // FadeOut leads to End, which then names itself.
            Resources.RegisterPrefab("fx/" + name + "/effectPrefab", () => Effect<FX.Effect>(name).gameObject);
            Resources.RegisterPrefab("fx/" + name + "/enchantmentPrefab", () => {
                var go = Node(name, null, typeof(FX.AnimatorEnchantment));
                Anim(go, Clip("Idle", 1f), Clip("StartMoving", 0.2f), Clip("EndMoving", 0.2f), Clip("FadeOut", 0.3f, "End"), Clip("End", 1f, "End"));
                return go;
            });
        }
        Resources.RegisterPrefab("fx/explosion/explosionSmokePrefab", () => Node("explosionSmoke", null, typeof(ParticleSystem)));
        Resources.RegisterPrefab("fx/damage/effectPrefab", () => {
            // Only the deaths folder gets an icon sprite; lives stays an empty folder.
            var damage = Effect<FX.DamageEffectController>("damage");
            damage._lives = Node("lives", damage.transform).transform;
            damage._deaths = Node("deaths", damage.transform).transform;
            Add<SpriteRenderer>("icon", damage._deaths);
            return damage.gameObject;
        });
        Resources.RegisterPrefab("fx/damage/numberPrefab", () => Node("number", null, typeof(SpriteRenderer)));

        Resources.RegisterPrefab("battleMap/battleHexagonPrefab", () => {
            var hex = Node("battleHexagon", null, typeof(BattleHexagonController));
            Node("environment", hex.transform);
            return hex;
        });
        // Stone and palisade share the same tower, wall and gate builders and differ only in path,
        // e.g. battleMap/fortification/stone/gatePrefab.
        foreach (string type in new[] { "stone", "palisade" })
        {
            Resources.RegisterPrefab("battleMap/fortification/" + type + "/towerPrefab", () => Node("tower", null, typeof(TowerController)));
            Resources.RegisterPrefab("battleMap/fortification/" + type + "/wallPrefab", () => Node("wall", null, typeof(WallController)));
            Resources.RegisterPrefab("battleMap/fortification/" + type + "/gatePrefab", () => {
                var gate = Node("gate", null, typeof(GateController));
                // Open settles in Opened and Die in Destroyed, both of which name themselves as
                // next; Close and Hitted name no next clip.
                Anim(gate, Clip("Closed", 1f), Clip("Open", 0.5f, "Opened"), Clip("Opened", 1f, "Opened"), Clip("Close", 0.5f),
                    Clip("Hitted", 0.3f), Clip("Die", 0.5f, "Destroyed"), Clip("Destroyed", 1f, "Destroyed"));
                // The gate gets the same tagged collider as a unit model, so it can be picked as a
                // target.
                Target(gate);
                return gate;
            });
        }
        Resources.RegisterPrefab("battleMap/fortification/barricade/barricadePrefab", () => Node("barricade", null, typeof(WallController)));
        Resources.RegisterPrefab("battleMap/fortification/bannerPrefab", () => Node("banner", null, typeof(BannerController)));

        Resources.RegisterPrefab("path/moveElementPrefab", () => Node("moveElement", null, typeof(MeshRenderer)));
        Resources.RegisterPrefab("path/moveEndPrefab", () => Node("moveEnd", null, typeof(MeshRenderer)));
        Resources.RegisterPrefab("path/attackElementPrefab", () => {
            var swords = Add<BattlePathElementController>("attackElement", null);
            swords.sword1 = Node("sword1", swords.transform, typeof(MeshRenderer));
            swords.sword2 = Node("sword2", swords.transform, typeof(MeshRenderer));
            // The two swords end tilted 45 degrees either way about the z axis.
            swords.endRotation1 = new Vector3(0, 0, 45);
            swords.endRotation2 = new Vector3(0, 0, -45);
            return swords.gameObject;
        });
        Resources.RegisterPrefab("path/woodenPinPrefab", () => Node("woodenPin", null, typeof(WoodenPinController)));
        Resources.RegisterPrefab("gui/modals/iconElementPrefab", () => Node("iconElement", null, typeof(IconElement)));

        Resources.RegisterPrefab("gui/titles/battleHeadlinePrefab", () => {
            var title = Add<Titles.Message>("battleHeadline", null);
            title._text = title.gameObject.AddComponent<Text>();
            // The headline plays Show for 1.9 seconds and then stays in End, which names itself.
            Anim(title.gameObject, Clip("Show", 1.9f, "End"), Clip("End", 1f, "End"));
            return title.gameObject;
        });
        Resources.RegisterPrefab("gui/unitPanel/enchantmentPrefab", () => {
            var item = Add<UnitEnchantmentItem>("enchantment", null);
            item._icon = Button("icon", item.transform, item.OnClick).image;
            item._text = Label("duration", item.transform);
            item._text.gameObject.SetActive(false);
            return item.gameObject;
        });
        Resources.RegisterPrefab("gui/spellPanel/abilityItemPrefab", () => {
            var item = Add<AbilityItem>("abilityItem", null);
            item._icon = Button("icon", item.transform, item.OnClick).image;
            return item.gameObject;
        });
        Resources.RegisterPrefab("gui/spellBook/spellItemPrefab", () => {
            var item = Add<SpellBook.SpellItem>("spellItem", null);
            item._icon = Button("icon", item.transform, item.OnSelect).image;
            item._name = Label("name", item.transform);
            item._manaCost = Label("manaCost", item.transform);
            item._type = Label("type", item.transform);
            Button("info", item.transform, item.OnShowInfo);
            return item.gameObject;
        });
        Resources.RegisterPrefab("gui/modals/abilityItemPrefab", () => {
            // This is Modal.AbilityItem, a different type from the spell panel's AbilityItem
            // above. Besides its icon button it gets an Image on its root, and a lock node that
            // carries a level label.
            var item = Add<Modal.AbilityItem>("abilityItem", null);
            Button("icon", item.transform, item.OnClick);
            item.gameObject.AddComponent<Image>();
            item._lock = Node("lock", item.transform);
            item._lockText = Label("level", item._lock.transform);
            return item.gameObject;
        });
        Resources.RegisterPrefab("gui/modals/artifactItemPrefab", () => {
            var item = Add<ArtifactItem>("artifactItem", null);
            item.gameObject.AddComponent<Image>();
            Button("icon", item.transform, item.OnClick);
            return item.gameObject;
        });
        // Both hint windows share the Hint parts; the spell hint adds a mana label after them.
        Modal<HintModal>("abilityHintPrefab", Hint);
        Modal<HintModal>("artifactHintPrefab", Hint);
        Modal<SpellHint>("spellHintPrefab", w => { Hint(w); w._mana = Label("mana", w.transform); });

        Modal<BattleWindow>("battleWindowPrefab", w => {
            w._mainText = Label("text", w.transform);
            // The army row has six slots, the Slots default, each with a UnitSlot and an Image,
            // and the folder itself gets the ArmyAdapter.
            w._adapter = Slots<ArmyAdapter>("army", w.transform, typeof(UnitSlot));
            Localized("chanceLabel", w.transform, "$GUI_BATTLE_VICTORY_CHANCE");
            w._chance = Label("chance", w.transform);
            Button("manual", w.transform, w.OnManual, "$GUI_BATTLE_MANUAL");
            Button("automatic", w.transform, w.OnAutomatic, "$GUI_BATTLE_AUTOMATIC");
            // Of the three buttons, only retreat is kept in a field.
            w._retreatButton = Button("retreat", w.transform, w.OnRetreat, "$GUI_BATTLE_RETREAT");
        });
        // The victory window also goes through Losses, which takes a BattleDefeatWindow, so the
        // victory window type must derive from it. It then adds its no-losses text, gold,
        // experience and reward folder.
        Modal<BattleDefeatWindow>("battleDefeatWindowPrefab", w => Losses(w));
        Modal<BattleVictoryWindow>("battleVictoryWindowPrefab", w => {
            Losses(w);
            w._lossesText = Localized("noLosses", w.transform, "$GUI_BATTLE_NO_LOSSES");
            w._gold = Label("value", Node("gold", w.transform).transform);
            w._experience = Label("value", Node("experience", w.transform).transform);
            w._rewardSlots = Node("reward", w.transform).transform;
        });
        Modal<UnitStatsWindow>("unitStatsWindowPrefab", w => {
            w._mainText = Label("name", w.transform);
            w._bars = new System.Collections.Generic.List<UnitStatsWindow.UIStats>();
            // _bars gets one entry per row in the order lives, moves, experience, each with a
            // value label, a max label and a bar image.
            foreach (string bar in new[] { "lives", "moves", "experience" })
            {
                var row = Node(bar, w.transform).transform;
                w._bars.Add(new UnitStatsWindow.UIStats { _value = Label("value", row), _valueMax = Label("max", row), _bar = Add<Image>("bar", row) });
            }
            // The experience row is found again by the name the loop gave it, so renaming that row
            // breaks this lookup.
            w._experience = w.transform.Find("experience").gameObject;
            w._lives = Label("maxLives", w.transform);
            w._attack = Label("attack", w.transform);
            w._defense = Label("defense", w.transform);
            w._magicResist = Label("magicResist", w.transform);
            w._abilities = Node("abilities", w.transform).transform;
            // Abilities get the default six slots and artifacts get four. Since no slot type is
            // given, the slot nodes get no components from Slots.
            Slots<RectTransform>("slots", w._abilities);
            w._artifacts = Node("artifacts", w.transform).transform;
            Slots<RectTransform>("slots", w._artifacts, null, 4);
            w._level = Node("level", w.transform);
            w._levelText = Label("value", w._level.transform);
            Button("close", w.transform, w.Close, "$GUI_CONTINUE");
        });
        Modal<UnitHintModal>("unitHintModalPrefab", w => {
            Hint(w);
            // The level text is the same label as the info text made by Hint, not a second one.
            w._levelText = w._infoText;
            w._bar = Add<Image>("lives", w.transform);
            w._actions = Node("actions", w.transform).transform;
            // Four action nodes, each holding one icon image.
            for (int i = 0; i < 4; i++)
                Add<Image>("icon", Node("action" + i, w._actions).transform);
            w._enchantments = Node("enchantments", w.transform).transform;
            Button("stats", w.transform, w.ShowUnitStats);
        });
        Modal<LevelUpWindow>("levelUpWindowPrefab", w => {
            w._mainText = Label("text", w.transform);
            w._lives = Label("value", Node("lives", w.transform).transform);
            w._attack = Label("value", Node("attack", w.transform).transform);
            w._defense = Label("value", Node("defense", w.transform).transform);
            w._magicResist = Label("value", Node("magicResist", w.transform).transform);
            w._abilityFolder = Node("ability", w.transform);
            w._abilityName = Label("name", w._abilityFolder.transform);
            w._abilityType = Label("type", w._abilityFolder.transform);
            w._abilitySlot = Node("slot", w._abilityFolder.transform).transform;
            Button("continue", w.transform, w.Close, "$GUI_CONTINUE");
        });
    }

    /// <summary>
    /// A unit model: its Animator, the UnitAdapter that hands the attack events to the unit, and a
    /// collider tagged Target for picking.
    /// </summary>
    static GameObject Model(bool ranged)
    {
        var model = new GameObject("model");
        // The adapter starts with an empty body part array.
        model.AddComponent<UnitAdapter>()._parts = new UnitAdapter.BodyPart[0];
        // Attack and Ability1 last half a second and fire their event at 0.25 seconds, the
        // midpoint; Die leads to Dead, which names itself as next.
        Anim(model, Clip("Idle", 1f),
            Clip("Attack", 0.5f, null, Event(0.25f, ranged ? "ShotProjectile" : "AttackLanded")),
            Clip("Ability1", 0.5f, null, Event(0.25f, "Ability")),
            Clip("Blocked", 0.3f), Clip("Hitted", 0.3f), Clip("Die", 0.5f, "Dead"), Clip("Dead", 1f, "Dead"),
            Clip("Ressurect", 0.5f), Clip("IsWalking", 0.4f));
        Target(model);
        return model;
    }

    static void Target(GameObject go)
    {
        // The box is centred half a unit up with height 1, so it spans from the model's origin up
        // to one unit, and it is 0.6 wide and deep.
        var collider = go.AddComponent<BoxCollider>();
        collider.center = new Vector3(0, 0.5f, 0);
        collider.size = new Vector3(0.6f, 1f, 0.6f);
        go.tag = "Target";
    }

    public static Animator Anim(GameObject go, params AnimationClip[] clips)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(clips);
        return animator;
    }

    public static AnimationClip Clip(string name, float length, string next = null, params AnimationEvent[] events)
    {
        return new AnimationClip(name, length, events) { next = next };
    }

    static AnimationEvent Event(float time, string name)
    {
        // Every event names OnEvent as its function and passes the event's name as the string
        // parameter, so the receiver tells events apart by that string.
        return new AnimationEvent { time = time, functionName = "OnEvent", stringParameter = name };
    }

    /// <summary>
    /// A cursor that plays Show, loops it (next null) or ends (next "End"), and ends after Hide.
    /// </summary>
    static GameObject Cursor<T>(float length, string next) where T : Component
    {
        // The object is named after the cursor type, e.g. TargetCursor.
        var go = Node(typeof(T).Name, null, typeof(T));
        Anim(go, Clip("Show", length, next), Clip("Hide", 0.2f, "End"), Clip("End", 1f, "End"));
        return go;
    }

    static T Effect<T>(string name) where T : FX.Effect
    {
        var effect = Add<T>(name, null);
        // Every effect built through this helper gets a one-second destroy delay.
        effect._destroyDelay = 1f;
        return effect;
    }

    static void Hint(HintModal w)
    {
        // Title, info, icon and a close button that calls Close; UnitHintModal and SpellHint add
        // their own parts after these.
        w._mainText = Label("title", w.transform);
        w._infoText = Label("info", w.transform);
        w._icon = Add<Image>("icon", w.transform);
        Button("close", w.transform, w.Close);
    }

    /// <summary>
    /// The window's loss slots (icon and count, hidden until filled) and a continue button.
    /// </summary>
    static void Losses(BattleDefeatWindow w)
    {
        w._mainText = Label("text", w.transform);
        // The six default slots are walked as children of the losses folder; each gets an icon and
        // a count label and starts inactive.
        w._slots = Slots<RectTransform>("losses", w.transform).transform;
        foreach (Transform slot in w._slots)
        {
            Add<Image>("icon", slot);
            Label("count", slot);
            slot.gameObject.SetActive(false);
        }
        Button("continue", w.transform, w.Close, "$GUI_CONTINUE");
    }

    static T Slots<T>(string name, Transform parent, Type slot = null, int count = 6) where T : Component
    {
        var slots = Node(name, parent).transform;
        // Without a slot type each slot is a bare node; with one, it gets that component and an
        // Image.
        for (int i = 0; i < count; i++)
            Node("slot" + i, slots, slot == null ? new Type[0] : new[] { slot, typeof(Image) });
        // A T already on the folder is returned, otherwise one is added; callers use this both for
        // RectTransform and for ArmyAdapter.
        return slots.GetComponent<T>() ?? slots.gameObject.AddComponent<T>();
    }
}

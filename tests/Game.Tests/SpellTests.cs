// Spells: the spell book in battle, each spell kind's effect, and spells and mana on the world map.
using UnityEngine;
using Xunit;

public class SpellTests
{
    static BattleUIController UI => Arena.Game._battleUI;
    static PlayerController Human => Arena.Human;
    static SpellPanelController Panel => UI.GetComponentInChildren<SpellPanelController>();
    static SpellBookController Book => UI.GetComponentInChildren<SpellBookController>();

    /// The army at (x, y) attacks the guard at (6, 6) by hand; waits for the human's turn.
    internal static void Battle(int x, int y)
    {
        Arena.Walk(x, y, 6, 6);
        Arena.Top<BattleWindow>().OnManual();
        BattleTests.WaitTurn();
    }

    static BattleUnitController Enemy => BattleTests.Unit(Arena.Game._players.Player(2), 0);

    static void Tap(HexagonController hex) => Arena.Press(Arena.Game._inputController, hex.transform.position);

    /// Presses the spell panel's book button; returns the book's item of the spell.
    static SpellBook.SpellItem Item(string spell)
    {
        UI.transform.Find("spellPanel/spellBook").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Step(1);
        return System.Array.Find(Book.GetComponentsInChildren<SpellBook.SpellItem>(), i => i._spell.Name == spell);
    }

    /// Picks the spell in the book and taps its target twice (aim, cast).
    static void Cast(string spell, HexagonController target)
    {
        Item(spell).OnSelect();
        Tap(target);
        Tap(target);
    }

    /// A title with the text (not empty: a missing key gives "") was shown.
    static bool Said(string text) => text != "" && System.Array.Exists(Object.FindObjectOfType<WorldTitleManager>().GetComponentsInChildren<Titles.Message>(), m => m._text.text == text);

    [Fact]
    public void SpellFromTheBookHitsTheTappedEnemy()
    {
        Arena.Start();
        Battle(3, 3);
        UnitStats enemy = Enemy.GetUnitStats();
        int lives = enemy.GetLives();
        var arrow = (DamageSpellAbility)ConfigStatsProvider.GetSpell("Magic Arrow");
        Item("Magic Arrow").OnShowInfo();
        Assert.Equal(Localization.Get("$SPELLS_Magic Arrow_INFO"), Arena.Top<Modal.SpellHint>()._infoText.text);
        Arena.Top<Modal.SpellHint>().Close();
        Cast("Magic Arrow", Enemy.Hex);
        Assert.Equal(lives - arrow.CalcDamage(Human, enemy), enemy.GetLives());
        Assert.Equal(10 - arrow.ManaCost, Human.GetMana());
        Assert.Equal(Color.gray, Panel._spellBookIcon.color);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void CastNeedsManaATurnFreeOfCastsAFittingTargetAndAHeroAwayFromHome()
    {
        Arena.Start();
        Human.AddSpell(ConfigStatsProvider.GetSpell("Death Ray"));
        Battle(3, 3);
        // 12 mana for the ray, 10 in store: its item is greyed and picks nothing.
        Item("Death Ray").OnSelect();
        Assert.Null(Panel.GetComponentInChildren<AbilityItem>());
        // The arrow aims at enemies only: a tap on an own unit aims nothing.
        Item("Magic Arrow").OnSelect();
        Assert.NotNull(Panel.GetComponentInChildren<AbilityItem>());
        Tap(BattleTests.Unit(Human, 1).Hex);
        Assert.Null(UI.GetAbilityTarget());
        Assert.Equal(10, Human.GetMana());
        // One cast a turn, whatever the mana.
        Cast("Magic Arrow", Enemy.Hex);
        Human.AddMana(20);
        Item("Magic Arrow").OnSelect();
        Assert.True(Book.IsVisible());
        Assert.Null(Panel.GetComponentInChildren<AbilityItem>());
        Assert.Equal(27, Human.GetMana());
        // The next turn frees the cast again, but outside the own domain only while the hero lives.
        Book.Hide();
        UI.EndTurnSimple();
        BattleTests.WaitTurn();
        Item("Magic Arrow").OnSelect();
        Assert.NotNull(Panel.GetComponentInChildren<AbilityItem>());
        BattleTests.Unit(Human, 0).Damage(1000);
        Item("Magic Arrow");
        Assert.False(Book.IsVisible());
        Assert.True(Said(Localization.Get("$NEWS_CAST_OUTSIDE_DOMAIN")));
        Assert.Empty(Arena.Errors);
    }

    /// Casts the spell as a passive does, with no book, mana or turn check.
    static MagicAbility Effect(string name, BattleUnitController target)
    {
        MagicAbility spell = ConfigStatsProvider.GetSpell(name);
        spell.SetContext(Human);
        spell.DoEffect(target.Hex.gameObject, UI);
        return spell;
    }

    [Fact]
    public void EachSpellKindActsOnItsTarget()
    {
        Arena.Start();
        Battle(3, 3);
        BattleUnitController wolf = BattleTests.Unit(Human, 1), enemy = Enemy;
        UnitStats wolfStats = wolf.GetUnitStats(), enemyStats = enemy.GetUnitStats();
        int lives = enemyStats.GetTotalLives();
        var lightning = (DamageSpellAbility)Effect("Lightning", enemy);
        Assert.Equal(lives - 2 * lightning.CalcDamage(Human, enemyStats), enemyStats.GetTotalLives());
        Assert.Contains(enemy.GetComponentsInChildren<FX.Effect>(), e => e.GetType() == typeof(FX.Effect));
        wolf.Damage(3);
        Effect("Heal", wolf);
        Assert.Equal(wolfStats.GetMaxLives(), wolfStats.GetLives());
        int defense = wolfStats.Defense(), attack = enemyStats.RangedAttack();
        Effect("Bless", wolf);
        Effect("Weakness", enemy);
        Assert.Equal(defense + 2, wolfStats.Defense());
        Assert.Equal(attack - 2, enemyStats.RangedAttack());
        // The dead: the enemy's corpse rises for the caster, the fallen wolves come back in part.
        enemy.Damage(1000);
        Effect("Raise Dead", enemy);
        var raised = (BattleUnitController)enemy.Hex.OccupiedBy;
        Assert.Equal(Human, raised.GetOwner());
        Assert.Equal(1, raised.GetUnitStats().GetCount());
        wolf.Damage(1000);
        Effect("Resurrection", wolf);
        Assert.False(wolf.IsDead());
        Assert.Equal(wolf, wolf.Hex.OccupiedBy);
        Assert.Equal(1, wolfStats.GetCount());
        Engine.Step(1);
        Assert.False(enemy);
        // No enemy stands: the battle ends and takes the spells' passives along.
        for (int i = 0; i < 100 && Arena.Game._ui == UI; i++)
            Engine.Step(1);
        Assert.Equal(defense, wolfStats.Defense());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void FallenHeroIsResurrectedInTheOwnDomain()
    {
        Arena.Start();
        Human.AddSpell(ConfigStatsProvider.GetSpell("Resurrection"));
        Human.AddMana(2);
        Arena.Walk(3, 3, 3, 5); // Oldtown taken, the guard stands in the human's domain
        Battle(3, 5);
        BattleUnitController hero = BattleTests.Unit(Human, 0);
        hero.Damage(1000);
        Cast("Resurrection", hero.Hex);
        Assert.False(hero.IsDead());
        Assert.Equal(hero.GetUnitStats().GetMaxLives(), hero.GetUnitStats().GetLives());
        Assert.Equal(0, Human.GetMana());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ManaRefillsEachRoundFromBaseTownsAndMines()
    {
        Arena.Start(Arena.Demo(null, "Sunpeak\" status=\"1", "Sunpeak\" status=\"2", "goldMine", "manaMine"));
        Assert.Equal(15, Human.GetMana());
        Assert.Equal(2, Human.GetSpellPower());
        Arena.Walk(8, 3, 7, 1);
        Transform messages = Arena.UI.transform.Find("resourcesPanel/manaMessages");
        Assert.Equal("+50", messages.GetComponentInChildren<Titles.Message>()._text.text);
        Arena.EndTurn();
        Assert.Equal(65, Human.GetMana());
        Assert.Equal(65, Human.GetManaMax());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void TakenTownTeachesTheSpellsOfItsStatus()
    {
        Arena.Start(Arena.Demo(null, "status=\"0\" faction=\"neutral\"><spells><spell>Haste</spell>", "status=\"1\" faction=\"neutral\"><spells><spell>Haste</spell><spell>Heal</spell><spell>Bless</spell>"));
        Arena.Walk(3, 3, 3, 5);
        Assert.Equal(new[] { "Magic Arrow", "Haste", "Heal" }, Human.GetSpells().ConvertAll(s => s.Name));
        Engine.Step(1);
        var parser = new SimpleAnnotationParser("name", Localization.Get("$SPELLS_Haste"));
        parser.AddPair("count", "1");
        Assert.True(Said(Localization.Get("$NEWS_LEARN_SPELLS", parser)));
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void AutoResolvedBattleCastsTheDamageSpellsManaAllows()
    {
        Arena.Start();
        Arena.Walk(3, 3, 6, 6);
        Arena.Top<BattleWindow>().OnAutomatic();
        Assert.InRange(Human.GetMana(), 1, 7);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void HeroFallenOnTheMapRisesInATownThreeDaysLater()
    {
        Arena.Start(Arena.Demo(null, "SkeletonArcher\" count=\"2", "SkeletonArcher\" count=\"60"));
        UnitStats hero = Arena.Army(3, 3).GetHero();
        Arena.Walk(3, 3, 6, 6);
        Arena.Top<BattleWindow>().OnAutomatic();
        Arena.Top<BattleDefeatWindow>().Close();
        Arena.EndTurn();
        Arena.EndTurn();
        Assert.Null(Arena.Army(1, 6));
        Arena.EndTurn();
        Assert.Same(hero, Arena.Army(1, 6).GetHero());
        Assert.Equal(hero.GetMaxLives(), hero.GetLives());
        Assert.Empty(Arena.Errors);
    }
}

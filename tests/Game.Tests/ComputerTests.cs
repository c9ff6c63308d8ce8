/*
 * Tests the computer player, which is always player 1, across world turns and battles in the demo
 * scenario. Each test edits the demo XML through Start, then hands the turn over with
 * EndHumanTurn. It then steps the engine one frame at a time in capped loops until a condition
 * holds, and asserts on positions, owners and garrisons. Garrison and Army are shared helpers:
 * Garrison counts the units at a hex, and Army moves a player's first army in the XML and can
 * replace its units. Most tests end by checking that Arena.Errors stayed empty.
 */
using System.Xml;
using UnityEngine;
using Xunit;

public class ComputerTests
{
    /// <summary>
    /// Read again through Arena.Game on every use, so it refers to the game that the latest Start
    /// created.
    /// </summary>
    static PlayerController Cpu { get { return Arena.Game._players.Player(1); } }

    /// The demo with edit applied to its xml, as the menu's setup writes it before the scene loads.
    static void Start(System.Action<XmlDocument> edit) => Arena.Start(Arena.Demo(edit));

    /// The human ends the turn through the end-turn button (yes to the unused armies question).
    static void EndHumanTurn()
    {
        Arena.UI.OnEndTurn();
        // One frame lets the unused-armies question open before its yes button is pressed on the
        // topmost window.
        Engine.Step(1);
        Arena.Top<YesNoWindow>().OnYes();
        // Capped at 100 frames. If the turn never reaches Cpu, the loop just stops and the test's
        // later asserts fail instead.
        for (int i = 0; i < 100 && Arena.UI.CurrentPlayer() != Cpu; i++)
            Engine.Step(1);
    }

    static int Garrison(int x, int y)
    {
        ArmyController army = Arena.Army(x, y);
        // The army is a Unity object, so a missing or destroyed army tests false and gives 0.
        // Empty slots are null and are not counted.
        return army ? army.GetUnits().FindAll(u => u != null).Count : 0;
    }

    static XmlElement Army(XmlDocument doc, int player, int x, int y, string units = null)
    {
        // Takes the first army element of the player. If the player has none, army is null and
        // SetAttribute throws.
        var army = (XmlElement)doc.SelectSingleNode("//player[@id='" + player + "']/army");
        army.SetAttribute("x", x.ToString());
        army.SetAttribute("y", y.ToString());
        if (units != null)
            army.InnerXml = units + "<none/><none/><none/><none/>";
        return army;
    }

    [Fact]
    public void ComputerTurnMovesCapturesRecruitsAndEnds()
    {
        // Without the armies it would fight first (the human's archers, the independents).
        Start(doc => { foreach (XmlNode a in doc.SelectNodes("//army[@x='8' or @x='6']")) a.ParentNode.RemoveChild(a); });
        // Taken before the turn so its hex can be compared once the computer's turn has started.
        ArmyController army = Arena.Army(10, 6);
        EndHumanTurn();
        // A second to see the turn change first
        Engine.Step(15);
        // After those 15 frames the army must still be on (10,6), so it has not been moved yet.
        Assert.Equal(Arena.Hex(10, 6), army.Hex);
        for (int i = 0; i < 400 && Arena.UI.CurrentPlayer() == Cpu; i++)
            Engine.Step(1);
        Assert.Equal(Arena.Human, Arena.UI.CurrentPlayer());
        // The mine at (7,1) and the windmill at (8,1) must now belong to the computer.
        Assert.Equal(Cpu, Arena.Hex(7, 1).BasedBy.GetComponent<MineController>().GetOwner());
        Assert.Equal(Cpu, Arena.Hex(8, 1).BasedBy.GetComponent<WindMillController>().GetOwner());
        Assert.True(Garrison(11, 7) > 0);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void AComputerArmyGoesForAWeakerArmyTwoHexesAway()
    {
        // Removes the army at x=8 and places the computer's army at (8,6), two hexes from the
        // independents' army.
        Start(doc => { XmlNode a = doc.SelectSingleNode("//army[@x='8']"); a.ParentNode.RemoveChild(a); Army(doc, 1, 8, 6); });
        EndHumanTurn();
        for (int i = 0; i < 400 && Arena.UI.CurrentPlayer() == Cpu; i++)
            Engine.Step(1);
        // No independent army is left, so the computer's army attacked and destroyed it.
        Assert.Equal(0, Arena.Game.GetIndependents()._armies.childCount);
        Assert.Equal(Arena.Hex(7, 6), BattleTests.ArmyOf(Cpu).Hex);
    }

    [Fact]
    public void ComputerSideFightsBattleToTheEndThenFinishesItsTurn()
    {
        Arena.Start();
        EndHumanTurn();
        // Waits up to 200 frames for the computer to start a battle that opens the battle window.
        for (int i = 0; i < 200 && !Arena.Top<BattleWindow>(); i++)
            Engine.Step(1);
        // Chooses the manually fought battle, so both sides play it turn by turn.
        Arena.Top<BattleWindow>().OnManual();
        Engine.Step(1);
        BattleUIController battle = Arena.Game._battleUI;
        // The human defender idles a minute on its first turn, then only ends its turns.
        float start = Time.time;
        for (int i = 0; i < 3000 && battle.gameObject.activeInHierarchy; i++)
        {
            // Uses game time rather than a frame count: the human ends a turn only after 61
            // seconds and only while no action is running.
            if (battle.CurrentPlayer() == Arena.Human && Time.time > start + 61 && !battle.IsActionInProgress())
                battle.EndTurnSimple();
            Engine.Step(1);
        }
        Assert.False(battle.gameObject.activeInHierarchy);
        // The army at (8,3) has gone, so the computer won the battle.
        Assert.False(Arena.Army(8, 3));
        Assert.True(Cpu.GetMana() < 10);
        Engine.Step(2);
        // The world turn goes on after the battle: it recruits at home and hands the turn over.
        Assert.True(Garrison(11, 7) > 0);
        Assert.Equal(Arena.Human, Arena.UI.CurrentPlayer());
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void DefendingATownArchersTakeATowerAndMeleeStaysInside()
    {
        Start(doc => {
            Army(doc, 0, 10, 7);
            // The computer holds (11,7) with a ranged unit and a melee unit, and the human's army
            // stands next to it at (10,7).
            Army(doc, 1, 11, 7, "<unit faction='undead' type='SkeletonArcher'/><unit faction='undead' type='Mummy'/>");
        });
        // The human attacks, which opens the battle window.
        Arena.Walk(10, 7, 11, 7);
        Arena.Top<BattleWindow>().OnManual();
        Engine.Step(1);
        var archer = Cpu._battleUnits.Find("SkeletonArcher").GetComponent<BattleUnitController>();
        var mummy = Cpu._battleUnits.Find("Mummy").GetComponent<BattleUnitController>();
        // Saved so the test can check that the mummy ends the computer's battle turn where it
        // started.
        HexagonController mummyHex = mummy.Hex;
        for (int i = 0; i < 400 && Arena.Game._battleUI.CurrentPlayer() == Cpu; i++)
            Engine.Step(1);
        Assert.NotNull(archer.Hex.BasedBy.GetComponent<TowerController>());
        Assert.Equal(mummyHex, mummy.Hex);
        Assert.Empty(Arena.Errors);
    }

    [Fact]
    public void ComputersMeetingResolveTheBattleAtOnce()
    {
        Start(doc => {
            ((XmlElement)doc.SelectSingleNode("//player[@id='0']")).SetAttribute("playerType", "Computer");
            // A one-mummy army at (4,3), next to player 0's army at (3,3).
            Army(doc, 1, 4, 3, "<unit faction='undead' type='Mummy'/><none/>");
        });
        Assert.IsType<ComputerPlayer>(Arena.Game._players.Player(0));
        ArmyController weak = Arena.Army(4, 3), strong = Arena.Army(3, 3);
        // Runs until the weak army is destroyed (Unity null), capped at 100 frames.
        for (int i = 0; i < 100 && weak; i++)
            Engine.Step(1);
        Assert.False(weak);
        Assert.True(strong);
        // No modal window remains open, so the battle was resolved without the battle window.
        Assert.Null(Arena.Top<ModalWindow>());
        Assert.Empty(Arena.Errors);
    }
}

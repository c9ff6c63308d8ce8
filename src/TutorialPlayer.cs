/*
 * A computer opponent scripted for the tutorial. Awake remembers the human player. On a world turn
 * it selects its second army and sends it along a movement path to the human's hero army, or to
 * the first army if there is no hero army, attacking the hex at the end. WorldThink returns true
 * when nothing more happens this turn and false while an action is running or has just been
 * started.
 */
using UnityEngine;

public class TutorialPlayer : ComputerPlayer
{
    HumanPlayer _humanPlayer;

    override protected void Awake()
    {
        base.Awake();
        GameController game = GameController.GetInstance();
        foreach (PlayerController player in game._players)
        {
            if (player.IsHuman() == true)
            {
                _humanPlayer = player as HumanPlayer;
            }
        }
    }

    private ArmyController FindMainArmy(PlayerController player)
    {
        return null;
    }

    override public bool WorldThink(WorldUIController ui, WorldMapController map)
    {
        // Waits until the human has a town and an army and this player has at least two armies,
        // because index 1 is used below.
        if (_humanPlayer._towns.childCount == 0 || _humanPlayer._armies.childCount == 0 || _armies.childCount < 2)
        {
            return true;
        }
        if (ui.IsActionInProgress() == true)
        {
            return false;
        }
        ArmyController myArmy = _armies.GetChild(1).GetComponent<ArmyController>();
        ui.SelectUnit(myArmy.gameObject, false);
        if (myArmy.Moves <= 0)
        {
            return true;
        }
        ArmyController hisArmy = _humanPlayer.GetHeroArmy();
        if (hisArmy == null)
        {
            hisArmy = _humanPlayer._armies.GetChild(0).GetComponent<ArmyController>();
        }
        Path path = map.FindPath(myArmy.Hex, hisArmy.Hex, Path.PathType.MOVE);
        if (path == null)
        {
            return true;
        }
        myArmy.SelectedPath = path;

        // SelectedPath is set first because the attack logic reads the unit's selected path, as
        // Highlight does. The target is the path's last hex, where the human army stands.
        myArmy.MainAttackAbility.DoAction(path.Last(), ui);

        return false;
    }
}

/*
 * Pre-battle modal that lets the player auto-resolve the battle, fight it manually or retreat.
 * Create stores both armies and the retreat hex. It then shows the side that threatens the player,
 * together with a victory chance seen from that player's side. The _isClosing guard makes
 * OnAutomatic and OnManual start their battle at most once, even if a button is pressed again
 * while the window is closing.
 */
using UnityEngine;
using UnityEngine.UI;


public class BattleWindow : ModalWindow
{
    public static BattleWindow Create(GameController game, ArmyController attacker, ArmyController defender, HexagonController retreatHex)
    {
        BattleWindow modal = UnityHelper.CreatePrefab("gui/modals/battleWindowPrefab").GetComponent<BattleWindow>();
        modal._game = game;
        modal._attacker = attacker;
        modal._defender = defender;
        modal._retreatHex = retreatHex;
        // Retreat is offered only to a human attacker that has a hex to fall back to.
        if (retreatHex == null || !attacker.GetOwner().IsHuman())
        {
            modal._retreatButton.gameObject.SetActive(false);
        }

        ArmyController threat = defender;
        float victoryChance = 100.0f * ArmyController.VictoryChance(attacker, defender);
        // When a computer player attacks a human, the chance is flipped to the defender's side and
        // the attacker is shown as the threat. For example, an attacker chance of 0.3 displays as
        // 70%.
        if (defender.GetOwner().IsHuman() && !attacker.GetOwner().IsHuman())
        {
            victoryChance = 100.0f - victoryChance;
            threat = attacker;
        }

        modal._mainText.text = Localization.Get("$GUI_MODAL_BATTLE_PREVIEW", threat.GetOwner());
        modal._adapter.SetArmy(threat);
        modal._chance.text = Mathf.RoundToInt(victoryChance) + "%";
        return modal;
    }
    //
    // воен мы пошла
    //
    public void OnAutomatic()
    {
        if (_isClosing)
            return;

        _isClosing = true;
        WorldUIController.AutoResolveBattle(_attacker, _defender);
        // The battle is resolved before OnBattleEnd hears about it, and the world UI is refreshed
        // afterwards so it shows the outcome.
        _game.OnBattleEnd(_attacker, _defender);
        _game._worldUI.Refresh();
        Close();
    }


    public void OnManual()
    {
        if (_isClosing)
            return;

        _isClosing = true;
        _game.StartBattle(_attacker, _defender);
        Close();
    }


    public void OnRetreat()
    {
        EventController.OnUnitMoved(_attacker, _retreatHex, false);
        Close();
    }

    public ArmyAdapter _adapter;

    public Button _retreatButton;

    public Text _chance;

    private ArmyController _attacker;

    private ArmyController _defender;

    private GameController _game;

    private HexagonController _retreatHex = null;
}

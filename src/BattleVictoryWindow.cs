/*
 * Victory summary that reuses the defeat window's loss slots and adds gold, experience and
 * artifact rewards. The losses text is shown only when no unit lost members. The experience row is
 * hidden unless the army has a living hero.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class BattleVictoryWindow : BattleDefeatWindow
{
    public Text _lossesText;

    public Transform _rewardSlots;

    public Text _gold;

    public Text _experience;

    protected override AudioSound GetOpenSound()
    {
        return AudioSound.BattleVictory;
    }

    public static BattleVictoryWindow Create(ArmyController army, ArmyController enemyArmy, Reward reward, int experience)
    {
        BattleVictoryWindow modal = ModalWindow.CreateModal<BattleVictoryWindow>("battleVictoryWindowPrefab");

        bool anyLosses = modal.SetArmy(army);
        modal._mainText.text = Localization.Get("$GUI_MODAL_BATTLE_VICTORY", enemyArmy.GetOwner());
        modal._lossesText.gameObject.SetActive(!anyLosses);

        UnitStats hero = army.GetHero();
        bool hasHero = (hero != null && !hero.IsDead());

        modal._gold.text = reward.GetGold().ToString();
        modal._experience.text = experience.ToString();
        // Hiding the label's parent removes the whole experience row, not just the number.
        modal._experience.transform.parent.gameObject.SetActive(hasHero);

        foreach (Artifact artifact in reward.GetArtifacts())
        {
            Modal.ArtifactItem.Create(modal._rewardSlots, artifact, 0);
        }

        return modal;
    }
}

/*
 * Defeat summary modal that lists the units an army lost in the last battle and plays the defeat
 * sound when it opens. SetArmy compares each unit's count from before the battle with its current
 * count. It fills one pre-placed slot under _slots, in order, for each unit that lost members. The
 * victory window reuses this method.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class BattleDefeatWindow : CallbackWindow
{
    public Transform _slots;

    protected override AudioSound GetOpenSound()
    {
        return AudioSound.BattleDefeat;
    }

    public static BattleDefeatWindow Create(ArmyController army, ArmyController enemyArmy)
    {
        BattleDefeatWindow modal = ModalWindow.CreateModal<BattleDefeatWindow>("battleDefeatWindowPrefab");
        modal.SetArmy(army);
        modal._mainText.text = Localization.Get("$GUI_MODAL_BATTLE_DEFEAT", enemyArmy.GetOwner());
        return modal;
    }

    protected static string GetEnemyArmyName(ArmyController enemyArmy)
    {
        var garrison = enemyArmy as GarrisonArmy;
        return garrison ? "garrison" : enemyArmy.GetOwner().name;
    }


    /// <summary>
    /// Returns true if at least one unit lost members. Slots are taken from the front of _slots by
    /// a separate counter, so a unit without losses leaves no gap. GetChild throws if the prefab
    /// has fewer slot children than there are units with losses.
    /// </summary>
    protected bool SetArmy(ArmyController army)
    {
        bool anyLosses = false;
        int index = 0;
        List<ArmyController.ArmyUnit> units = army.GetUnits();
        foreach (var unit in units)
        {
            if (unit == null)
                continue;

            // Example: 10 before the battle and 7 now gives a delta of 3, shown as "-3". A unit
            // whose count stayed the same or grew gets no slot.
            int delta = unit._desc.GetLastBattleCount() - unit._desc.GetCount();
            if (delta > 0)
            {
                Transform slot = _slots.GetChild(index);
                slot.gameObject.SetActive(true);

                Image image = slot.Find("icon").GetComponent<Image>();
                image.sprite = UnityHelper.LoadSprite("icons/units/" + unit._desc.Name);
                // The material is copied for each icon so that the desaturation set next affects
                // only this slot and not every image sharing the original material.
                image.material = new Material(image.material);

                // if unit is dead, desaturate unit icon
                image.material.SetFloat("_progress", unit._desc.GetCount() > 0 ? 0.0f : 0.75f);

                Text count = slot.Find("count").GetComponent<Text>();
                count.text = "-" + delta.ToString();

                anyLosses = true;

                index++;
            }
        }

        return anyLosses;
    }
}

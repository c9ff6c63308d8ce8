/*
 * Sets the upgrade button's label, colour, price and remaining days from the town's status and its
 * current construction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TownPanel
{
    public class UpgradeButton : ConstructionButton
    {
        public override void Refresh(TownController town)
        {
            Town.Upgrade upgrade = town.GetConstruction() as Town.Upgrade;
            bool isUnderConstruction = town.IsUnderConstruction();
            bool isUpgrading = upgrade != null;
            bool canUpgrade = town.GetStatus().HasNext();
            Town.Construction status = TownStatsProvider.GetStatus((int)town.GetStatus());
            Town.Construction nextStatus = TownStatsProvider.GetStatus((int)town.GetStatus().Next());
            _text.text = (canUpgrade ? Localization.Get("$GUI_TOWN_UPGRADE", town) : Localization.Get("$GUI_TOWN_UPGRADE_UNABLE"));
            _button.image.color = ((canUpgrade && !isUnderConstruction) ? Color.white : Color.gray);
            // The price shows only while an upgrade is possible and not already running. The days
            // show only while an upgrade is running.
            _price.gameObject.SetActive(canUpgrade && !isUpgrading);
            _days.gameObject.SetActive(isUpgrading);
            int constructionDaysLeft = town.GetConstructionDaysLeft();
            _days.text = constructionDaysLeft + " " + Localization.Get("$DAY" + ((constructionDaysLeft <= 1) ? string.Empty : "S")).ToLower();
            // The price is the gold cost of the next status, not of the current one.
            _price.text = nextStatus._gold.ToString();
        }
    }
}

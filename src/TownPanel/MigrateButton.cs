/*
 * Sets the migrate button's label, colour, price and remaining days from the town's current
 * construction state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TownPanel
{
    public class MigrateButton : ConstructionButton
    {
        public override void Refresh(TownController town)
        {
            Town.Migration migration = town.GetConstruction() as Town.Migration;
            bool isUnderConstruction = town.IsUnderConstruction();
            bool isMigrating = migration != null;
            bool canMigrate = town.IsMigrationPossible();
            Town.Construction status = TownStatsProvider.GetStatus((int)town.GetStatus());
            _text.text = (canMigrate ? Localization.Get("$GUI_TOWN_MIGRATION", town) : Localization.Get("$GUI_TOWN_MIGRATION_UNABLE"));
            // The button is greyed while migration is impossible or while any construction,
            // migration or otherwise, is running.
            _button.image.color = ((canMigrate && !isUnderConstruction) ? Color.white : Color.gray);
            _price.gameObject.SetActive(canMigrate && !isMigrating);
            _days.gameObject.SetActive(isMigrating);
            Town.Construction migrationStatus = TownStatsProvider.GetMigrationStatus();
            int constructionDaysLeft = town.GetConstructionDaysLeft();
            // The key is $DAY for one day or fewer and $DAYS otherwise, and the text is
            // lower-cased after lookup. With 3 days left, it shows 3 followed by the $DAYS text.
            _days.text = constructionDaysLeft + " " + Localization.Get("$DAY" + ((constructionDaysLeft <= 1) ? string.Empty : "S")).ToLower();
            _price.text = migrationStatus._gold.ToString();
        }
    }
}

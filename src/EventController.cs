/*
 * Central handlers for game events: game end, player defeat, damage, unit movement, ownership
 * changes and town changes. Each handler applies the matching state change, then sends news, modal
 * windows or log lines to the affected players.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

internal class EventController {
    public static void OnGameEnd() {
        SceneManager.LoadScene("mainMenu");
    }

    /// <summary>
    /// The modal's close callback loads the main menu.
    /// </summary>
    public static void OnGameEnd(PlayerController winner) {
        CallbackWindow.Callback onClose = delegate () {
            SceneManager.LoadScene("mainMenu");
        };

        Modals.ClearModals();
        // In single-player, a computer winner means the human lost, so a defeat window is shown
        // instead of the victory window.
        if (GameConfiguration.IsSinglePlayer() && !winner.IsHuman()) {
            Modals.Open(EventWindow.Create(Localization.Get("$GUI_GAME_DEFEAT"), Localization.Get("$GUI_GAME_DEFEAT_INFO", winner), false, onClose));
        } else {
            Modals.Open(VictoryWindow.Create(winner, onClose));
        }
    }

    public static void OnPlayerDefeated(PlayerController defeatedPlayer) {
        // Independents are never processed as defeated. They also receive the released resources
        // of other defeated players.
        if (defeatedPlayer.IsIndependents()) {
            return;
        }
        // The players controller is found on the defeated player's parent transform.
        PlayersController playersController = defeatedPlayer.transform.parent.GetComponent<PlayersController>();
        defeatedPlayer.ReleaseResources(playersController._independents);
        for (int i = 0; i < playersController.Count; i++) {
            HumanPlayer human = playersController.Player(i) as HumanPlayer;
            if (human && human != defeatedPlayer) {
                human.AddEvent(EventWindow.Create(Localization.Get("$GUI_GAME_DEFEAT_ENEMY"), Localization.Get("$GUI_GAME_DEFEAT_ENEMY_INFO", defeatedPlayer), false, null));
            }
        }
        // Editor sessions skip the game-end check.
        if (GameConfiguration._gameType != GameType.Editor) {
            playersController.CheckGameEnd();
        }
    }

    public static void OnDamage(TargetController attacker, TargetController target, int damage, DamageType damageType) {
        if (target == null || target.IsDead()) {
            return;
        }
        // Zero damage plays a block animation instead of applying damage.
        if (damage == 0) {
            target.PlayBlock();
        } else {
            target.Damage(damage);
        }
        BattleUnitController attackerUnit = attacker != null ? attacker.GetComponent<BattleUnitController>() : null;
        BattleUnitController targetUnit = target.GetComponent<BattleUnitController>();
        // Passive hooks run only when both sides are battle units. The attacker's OnHit hooks run
        // first, then the target's OnHitted hooks.
        if (attackerUnit != null && targetUnit != null) {
            UnitStats stats = attackerUnit._stats;
            // Walking from the end keeps the remaining indices valid if a passive removes itself
            // from the list during its hook.
            for (int i = stats.Passives.Count - 1; i >= 0; i--) {
                stats.Passives[i].OnHit(attackerUnit, targetUnit, damage, damageType);
            }
            UnitStats targetStats = targetUnit._stats;
            for (int i = targetStats.Passives.Count - 1; i >= 0; i--) {
                targetStats.Passives[i].OnHitted(attackerUnit, targetUnit, damage, damageType);
            }
        }
    }

    /// <summary>
    /// Returns what SetField reports. The unit is then placed at the hexagon and is shown only if
    /// the hexagon's object is active.
    /// </summary>
    public static bool OnUnitMoved(TargetController unit, HexagonController hexagon, bool ignoreMovingOn = false) {
        bool capturedObject = unit.SetField(hexagon.gameObject, ignoreMovingOn);
        unit.transform.position = hexagon.GetPosition();
        unit.SetVisible(hexagon.gameObject.activeSelf);
        return capturedObject;
    }

    public static void OnOwnerShipChanged(OwnedObjectController obj, PlayerController oldOwner, PlayerController newOwner) {
        // News goes only to a previous real owner that is not independents and actually lost the
        // object.
        if (oldOwner == null || oldOwner.IsIndependents() || oldOwner == newOwner) {
            return;
        }
        SimpleAnnotationParser annotation = new SimpleAnnotationParser("playerName", newOwner.name);
        annotation.AddPair("placeName", obj.name);
        oldOwner.AddNews(Localization.Get("$NEWS_PLACE_CHANGE_OWNERSHIP", annotation), newOwner, obj.transform);
    }

    public static void OnTownUpgrade(TownController town, Town.Construction status) {
        town.GetOwner().AddNews(Localization.Get("$NEWS_TOWN_UPGRGADE", town), town.GetOwner(), town.transform);
        town.Upgrade();
        Debug.Log("Player " + town.GetOwner().name + " upgrade city to " + status.GetTitle() + ". Money left: " + town.GetOwner().GetGold());
    }

    public static void OnTownMigrate(TownController town, Town.Construction status) {
        town.GetOwner().AddNews(Localization.Get("$NEWS_TOWN_MIGRATE", town), town.GetOwner(), town.transform);
        town.Migrate();
        Debug.Log("Player " + town.GetOwner().name + " migrace to " + town.GetOwner().GetFaction().GetTitle());
    }

    public static void OnUnitProduced(TownController town, Town.Unit unit) {
        Debug.Log("Player " + town.GetOwner().name + " has hired " + unit._name + ". Money left: " + town.GetOwner().GetGold());
    }
}

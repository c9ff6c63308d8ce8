/// <summary>
/// At each new round, checks the hexes within distance 1 of the unit and, when none holds a unit of
/// a different owner, adds a fresh "Invisible" passive; the callback returns true on the first
/// enemy it finds.
/// </summary>
public class MasterOfStealth : PassiveAbility {
    public override void OnNewRound(BattleUnitController unit) {
        var selfHex = unit.Hex;
        var canGoInvisible = true;
        selfHex.GetMap().ForHexesAround<HexagonController>(selfHex, 1,
            (hex) => {
                var enemy = Ability.GetOccupyingObject<BattleUnitController>(hex.gameObject);
                if (enemy != null && enemy.GetOwner() != unit.GetOwner()) {
                    canGoInvisible = false;
                    return true;
                }
                return false;
            });
        if (canGoInvisible) {
            var passive = PassiveAbility.Create("Invisible");
            unit.AddPassive(passive);
        }
        base.OnNewRound(unit);
    }
}

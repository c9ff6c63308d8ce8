/*
 * Keeps a passive on a unit only during its own turns, or only during enemy turns when OnEnemyTurn
 * is set. The passive named by the inherited _addPassive is added when its phase starts and
 * removed when that phase ends.
 */
using System.Xml;
using UnityEngine;

internal class OnTurnPassive : BattleBuff {
    private PassiveAbility _addedPassive;
    private bool _onEnemyTurn = false;

    public override void Clone(PassiveAbility passive) {
        base.Clone(passive);
        var srcOnTurn = passive as OnTurnPassive;
        _addedPassive = srcOnTurn._addedPassive;
        _onEnemyTurn = srcOnTurn._onEnemyTurn;
    }

    protected override void LoadAttribute(XmlNode node) {
        switch (node.Name.ToLower()) {
            case "onenemyturn":
                _onEnemyTurn = XmlHelper.GetBool(node, false);
                break;
            default:
                base.LoadAttribute(node);
                break;
        }
    }

    protected override PassiveAbility AddPassive(BattleUnitController unit, string passiveName, IPassiveSource source = null, int duration = 0) {
        // The last added instance is stored so Deactivate removes exactly that one; Clone copies
        // this reference too.
        _addedPassive = base.AddPassive(unit, passiveName, source, duration);
        return _addedPassive;
    }

    void Activate(BattleUnitController unit) {
        unit.PlayAbility(() => {
            AddPassive(unit, _addPassive);
        });
    }

    void Deactivate(BattleUnitController unit) {
        unit.PlayAbility(() => {
            unit.RemovePassive(_addedPassive);
        });
    }

    /// <summary>
    /// With OnEnemyTurn false, a new turn adds the passive and OnEndTurn removes it; with
    /// OnEnemyTurn true the two are swapped.
    /// </summary>
    public override void OnNewTurn(BattleUnitController unit) {
        base.OnNewTurn(unit);
        if (_onEnemyTurn) {
            Deactivate(unit);
        } else {
            Activate(unit);
        }
    }

    public override void OnEndTurn(BattleUnitController unit) {
        base.OnEndTurn(unit);
        if (_onEnemyTurn) {
            Activate(unit);
        } else {
            Deactivate(unit);
        }
    }
}

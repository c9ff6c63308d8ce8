/*
 * Shows the selected ability in the "spell" child. It also greys the spell book icon once a human
 * current player has cast this turn.
 */
using UnityEngine;

public class SpellPanelController : PanelController
{
    public SpellBookController _spellBook;
    public UnityEngine.UI.Image _spellBookIcon;

    Transform _spell;

    public override void Awake()
    {
        base.Awake();
        _spell = transform.Find("spell");
    }

    public void SelectAbility(MagicAbility ability)
    {
        // Old ability items are removed before the new one is added; passing null only clears the
        // slot.
        foreach (Transform child in _spell)
            Destroy(child.gameObject);

        if (ability != null) {
            AbilityItem item = AbilityItem.Create(_gui, ability, _spell);
            item.Select(true);
        }
    }

    void Update()
    {
        if (!_gui.CurrentPlayer().IsHuman())
            return;

        _spellBookIcon.color = _gui.CurrentPlayer().CastedThisTurn() ? Color.gray : Color.white;
    }
}

/*
 * Faction picker anchored 15 canvas units above the centre of the given transform. A selection
 * reports the faction as text through the callback and then closes the picker.
 */
using UnityEngine;
using Modal;

public class FactionSelectionModal : AnchoredModal
{
    public static FactionSelectionModal Create(Transform transform, UnityEngine.Events.UnityAction<string> selectCallback)
    {
        var modal = ModalWindow.CreateModal<FactionSelectionModal>("factionSelectionModal");
        modal._anchoredPosition = HintableItem.GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f)) + new Vector2(0.0f, 15.0f);
        modal._selectCallback = selectCallback;
        return modal;
    }

    public void OnSelect(int faction)
    {
        // -1 stands for the random choice. Any other index is cast to Faction.Enum and passed on
        // by its enum name.
        if (faction == -1)
            _selectCallback("random");
        else
            _selectCallback(((Faction.Enum)faction).ToString());
        Close();
    }

    private UnityEngine.Events.UnityAction<string> _selectCallback;
}

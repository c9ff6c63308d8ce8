/*
 * Shows an army and its owner's name in a modal. The optional callback goes on the inherited list
 * and runs when the window closes, including through the OnClose button handler.
 */
using UnityEngine;

public class ArmyPropertyWindow : CallbackWindow
{
    public ArmyAdapter _adapter;

    public static ArmyPropertyWindow Create(ArmyController army, Callback callback = null)
    {
        ArmyPropertyWindow modal = ModalWindow.CreateModal<ArmyPropertyWindow>("armyPropertyWindowPrefab");
        modal._adapter.SetArmy(army);
        modal._mainText.text = Localization.Get("$GUI_MODAL_ARMY_INFO", army.GetOwner());
        modal._callbacks.Add(callback);
        return modal;
    }

    public void OnClose()
    {
        Close();
    }
}

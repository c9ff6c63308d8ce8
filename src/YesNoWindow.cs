/*
 * Yes/No modal: the yes button runs the yes callback. Every close, including through the no
 * button, runs the no callback unless yes was chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class YesNoWindow : ModalWindow
{
    public Text _answer;
    GameUIController.EventHandler _onYesCallback;
    GameUIController.EventHandler _onNoCallback;

    public static YesNoWindow Create(string text, GameUIController.EventHandler onYesCallback, GameUIController.EventHandler onNoCallback, string answer = "", bool breakable = true)
    {
        YesNoWindow window = UnityHelper.CreatePrefab("gui/modals/yesNoWindowPrefab", null, null).GetComponent<YesNoWindow>();
        window._mainText.text = text;
        // An empty answer falls back to the localized default yes text.
        window._answer.text = answer != string.Empty ? answer : Localization.Get("$GUI_MODAL_YES_ANSWER");
        window._onYesCallback = onYesCallback;
        window._onNoCallback = onNoCallback;
        window._breakable = breakable;
        return window;
    }

    public void OnYes()
    {
        if (_onYesCallback != null)
            _onYesCallback();
        // Cleared so the Close below does not also report no.
        _onNoCallback = null;
        Close();
    }

    public void OnNo()
    {
        Close();
    }

    public override void Close()
    {
        if (_onNoCallback != null)
            _onNoCallback();
        base.Close();
    }
}

/*
 * A modal that asks for one line of text and hands it to a callback when the player continues. The
 * continue button is enabled only while the field holds text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldWindow : ModalWindow {
    public InputField _inputField;
    public Button _continueButton;

    /// <summary>
    /// Receives the field's text when the player continues.
    /// </summary>
    public delegate void CallbackHandler(string name);
    protected CallbackHandler _onCallback;
    
    public static InputFieldWindow Create(string text, CallbackHandler callback) {
        var modal = CreateModal<InputFieldWindow>("inputFieldWindowPrefab");
        modal._inputField.text = text;
        modal._onCallback = callback;
        return modal;
    }

    protected override void Update() {
        // The placeholder is shown only while the field is empty, so an empty field disables the
        // button.
        _continueButton.interactable = !_inputField.placeholder.IsActive();
        base.Update();
    }

    public virtual void OnContinue() {
        // The callback runs before Close, and it must have been set, since it is invoked without a
        // null check.
        _onCallback(_inputField.text);
        Close();
    }
}

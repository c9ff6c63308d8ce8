/*
 * A two-step profile dialog: first pick a language, then enter a name. A new profile, one with an
 * empty name, starts on the language step. An existing profile goes straight to the name step with
 * its name filled in. Continue moves from the language step to the name step, and only on the name
 * step does it hand the name to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileWindow : InputFieldWindow {
    public Transform _selectionName;
    public Transform _selectionLanguage;

    public ProfileWindow() {
    }

    public static ProfileWindow Create(string profileName, CallbackHandler callback) {
        var modal = UnityHelper.CreatePrefab("gui/modals/profileWindowPrefab", null, null);
        var window = modal.GetComponent<ProfileWindow>();

        bool hasName = (profileName != string.Empty);
        // The inherited Update resets this from the placeholder each frame, so it holds only until
        // the first frame.
        window._continueButton.interactable = hasName;
        window._onCallback = callback;

        // assign text to the input field
        if (hasName) {
            window._inputField.text = profileName;
            window.ShowNameSelection();
        } else {
            window.ShowLanguageSelection();
        }

        return window;
    }

    private void EnableLanguage(Transform lang, bool enabled) {
        var image = lang.Find("flag").GetComponent<Image>();
        // A flag that carries a SimpleHintItem is treated as not available and is drawn darker
        // when not selected.
        var isAvailable = !image.GetComponent<Modal.SimpleHintItem>();
        image.transform.localScale = enabled ? Vector3.one : new Vector3(0.9f, 0.9f, 0.9f);
        // Selected flags are full size and white. Others shrink to 0.9 and turn light grey, or
        // dark grey when not available.
        image.color = enabled ? Color.white : isAvailable ? new Color(0.75f, 0.75f, 0.75f) : new Color(0.4f, 0.4f, 0.4f);
        var text = lang.Find("text").GetComponent<Text>();
        text.color = enabled ? Color.black : Color.grey;
    }

    private void UpdateLanguages() {
        var currentLang = (int)Localization.GetLanguage();
        foreach (Transform lang in _selectionLanguage) {
            // The languages are matched by sibling index, so the children must follow the order of
            // the Language enum.
            EnableLanguage(lang, currentLang == lang.GetSiblingIndex());
        }
    }
        
    public void OnLanguageSelect(int index) {
        Localization.ChangeLanguage((Language)index);
        UpdateLanguages();
    }
    
    public void ShowLanguageSelection() {
        _selectionLanguage.gameObject.SetActive(true);
        _selectionName.gameObject.SetActive(false);
        UpdateLanguages();
    }

    public void ShowNameSelection() {
        _selectionLanguage.gameObject.SetActive(false);
        _selectionName.gameObject.SetActive(true);
        var flag = _selectionName.Find("localization").GetComponent<Image>();
        // The flag path is built from the current language's name, lowercased.
        flag.sprite = UnityHelper.LoadSprite(("icons/localization/flag_" + Localization.GetLanguage()).ToLower());
    }

    public override void OnContinue() {
        // The language step is visible, so the player has not seen the name step yet.
        if (_selectionLanguage.gameObject.activeSelf) {
            ShowNameSelection();
        } else {
            base.OnContinue();
        }
    }
}

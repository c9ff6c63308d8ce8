/*
 * Registers at startup the builders for modal windows and main-menu list items under their
 * Resources paths. Each builder creates the object in code and fills the fields its component
 * reads. Modal<T> files a window's builder under gui/modals/ and runs an optional parts callback
 * on the new window. InputParts and PlayerItem are shared by more than one builder, and the battle
 * prefabs in the other part of this class reuse Modal.
 */
using System;
using MainMenu;
using Modal;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// The registry of prefab builders: each Resources path the code creates a prefab from, with the
/// components and named children the code takes from it.
/// </summary>
public static partial class Prefabs
{
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        // The yes button's label is kept in _answer and gets no localized key, unlike the no
        // button.
        Modal<YesNoWindow>("yesNoWindowPrefab", w => {
            w._answer = Label("Text", Button("yes", w.transform, w.OnYes).transform);
            Button("no", w.transform, w.OnNo, "$GUI_MODAL_NO_ANSWER");
        });
        Modal<InputFieldWindow>("inputFieldWindowPrefab", w => {
            w._breakable = true;
            InputParts(w, w.transform);
        });
        Modal<ProfileWindow>("profileWindowPrefab", w => {
            w._mainText = Localized("title", w.transform, "$GUI_PROFILE");
            w._selectionLanguage = Node("languages", w.transform).transform;
            // One flag button per Language value, named and labelled after it; its listener passes
            // the value cast to int.
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                var flag = Button(language.ToString(), w._selectionLanguage, null);
                var image = Add<Image>("flag", flag.transform);
                Label("text", flag.transform, language.ToString());
                // The languages the localization holds; the others answer with a hint.
                if (language == Language.EN || language == Language.CZ)
                    flag.onClick.AddPersistentListener<int>(w.OnLanguageSelect, (int)language);
                else
                    image.gameObject.AddComponent<SimpleHintItem>()._hintText = "$GUI_RESTRICTION_LANGUAGE";
            }
            w._selectionName = Node("name", w.transform).transform;
            Localized("title", w._selectionName, "$GUI_ENTER_NAME");
            Button("localization", w._selectionName, w.ShowLanguageSelection);
            InputParts(w, w._selectionName);
        });
        // The loading window needs no parts, so null is passed and the builder skips the callback.
        Modal<LoadingSceneWindow>("loadingSceneWindowPrefab", null);
        Modal<FactionSelectionModal>("factionSelectionModal", w => {
            w._breakable = true;
            // Random sends -1; the loop sends each faction from ELVES to DWARFS inclusive as its
            // int value, with keys such as $FACTION_ELVES.
            Button("random", w.transform, null, "$FACTION_RANDOM").onClick.AddPersistentListener<int>(w.OnSelect, -1);
            for (var faction = Faction.Enum.ELVES; faction <= Faction.Enum.DWARFS; faction++)
                Button(faction.ToString(), w.transform, null, "$FACTION_" + faction).onClick.AddPersistentListener<int>(w.OnSelect, (int)faction);
        });
        Modal<SimpleHint>("simpleHintPrefab", w => {
            w._breakable = true;
            w._background = (RectTransform)Add<Image>("background", w.transform).transform;
            w._mainText = Label("text", w._background);
        });
        Resources.RegisterPrefab("mainMenu/mapItemPrefab", () => Node("mapItem", null, typeof(Image), typeof(ScenarioTableItem)));
        Resources.RegisterPrefab("mainMenu/playerItemPrefab", () => PlayerItem(true));
        Resources.RegisterPrefab("mainMenu/playerDemoItemPrefab", () => PlayerItem(false));
    }

    static void Modal<T>(string name, Action<T> parts) where T : ModalWindow
    {
        // For example, Modal<SimpleHint>("simpleHintPrefab", ...) registers
        // gui/modals/simpleHintPrefab, and the window object is named simpleHintPrefab.
        Resources.RegisterPrefab("gui/modals/" + name, () => {
            var window = Add<T>(name, null);
            if (parts != null)
                parts(window);
            return window.gameObject;
        });
    }

    static void InputParts(InputFieldWindow window, Transform parent)
    {
        window._inputField = Add<InputField>("input", parent);
        window._inputField.placeholder = Localized("placeholder", window._inputField.transform, "$GUI_PLAYER_NAME");
        // The input field goes under the given parent, but the continue button always goes under
        // the window root. In the profile window the field sits in the name section and the button
        // sits outside it.
        window._continueButton = Button("continue", window.transform, window.OnContinue, "$GUI_CONTINUE");
    }

    /// <summary>
    /// A row 600 wide: a click left of its middle picks the faction, right of it the colour
    /// (PlayerTableItem.OnClick), so the faction label sits left and the flag right. The demo row
    /// keeps the hero LoadFromXml picks.
    /// </summary>
    static GameObject PlayerItem(bool full)
    {
        var item = Add<PlayerTableItem>("playerItem", null);
        item._background = item.gameObject.AddComponent<Image>();
        ((RectTransform)item.transform).sizeDelta = new Vector2(600, 50);
        item._faction = Label("faction", item.transform);
        item._faction.transform.localPosition = new Vector3(-150, 0, 0);
        item._flag = Add<Image>("flag", item.transform);
        item._flag.transform.localPosition = new Vector3(150, 0, 0);
        // The full row's hero is a button that calls OnChangeHero. The demo row's hero has an
        // Image, ExtendedButton and RequirementFullVersion, but no listener.
        if (full)
            item._heroImage = Button("hero", item.transform, item.OnChangeHero).image;
        else
            item._heroImage = Node("hero", item.transform, typeof(Image), typeof(ExtendedButton), typeof(RequirementFullVersion)).GetComponent<Image>();
        item._controls = Button("controls", item.transform, item.OnChangeControls).image;
        item._hint = Add<TimedHint>("hint", item.transform);
        return item.gameObject;
    }
}

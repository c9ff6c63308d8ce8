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
        Modal<YesNoWindow>("yesNoWindowPrefab", w => {
            w._answer = Label("answer", w.transform);
            Button("yes", w.transform, w.OnYes);
            Button("no", w.transform, w.OnNo, "$GUI_MODAL_NO_ANSWER");
        });
        Modal<InputFieldWindow>("inputFieldWindowPrefab", w => InputParts(w, w.transform));
        Modal<ProfileWindow>("profileWindowPrefab", w => {
            w._selectionLanguage = Node("languages", w.transform).transform;
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                var flag = Button(language.ToString(), w._selectionLanguage, null);
                var image = Add<Image>("flag", flag.transform);
                Label("text", flag.transform, language.ToString());
                if (language == Language.EN || language == Language.CZ)
                    flag.onClick.AddPersistentListener<int>(w.OnLanguageSelect, (int)language);
                else
                    image.gameObject.AddComponent<SimpleHintItem>()._hintText = "$GUI_RESTRICTION_LANGUAGE";
            }
            w._selectionName = Node("name", w.transform).transform;
            Add<Image>("localization", w._selectionName);
            InputParts(w, w._selectionName);
        });
        Modal<LoadingSceneWindow>("loadingSceneWindowPrefab", null);
        Modal<FactionSelectionModal>("factionSelectionModal", w => {
            Button("random", w.transform, null).onClick.AddPersistentListener<int>(w.OnSelect, -1);
            for (var faction = Faction.Enum.ELVES; faction <= Faction.Enum.DWARFS; faction++)
                Button(faction.ToString(), w.transform, null).onClick.AddPersistentListener<int>(w.OnSelect, (int)faction);
        });
        Modal<SimpleHint>("simpleHintPrefab", null);
        Resources.RegisterPrefab("mainMenu/mapItemPrefab", () => Node("mapItem", null, typeof(Image), typeof(ScenarioTableItem)));
        Resources.RegisterPrefab("mainMenu/playerItemPrefab", PlayerItem);
        Resources.RegisterPrefab("mainMenu/playerDemoItemPrefab", PlayerItem);
    }

    static void Modal<T>(string name, Action<T> parts) where T : ModalWindow
    {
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
        window._inputField.placeholder = Label("placeholder", window._inputField.transform);
        window._continueButton = Button("continue", window.transform, window.OnContinue, "$GUI_CONTINUE");
    }

    static GameObject PlayerItem()
    {
        var item = Add<PlayerTableItem>("playerItem", null);
        item._background = item.gameObject.AddComponent<Image>();
        item._heroImage = Button("hero", item.transform, item.OnChangeHero).image;
        item._controls = Button("controls", item.transform, item.OnChangeControls).image;
        item._hint = Add<TimedHint>("hint", item.transform);
        return item.gameObject;
    }
}

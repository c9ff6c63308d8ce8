using Modal;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// The tutorial's prefabs: its modal with the step text, the focus targets that take the step's
/// click (the whole screen for a simple step, the screen centre where the camera brings the hex
/// for select and info, the pointer at a button for ui) and the hint modal.
/// </summary>
public static partial class Prefabs
{
    [RuntimeInitializeOnLoadMethod]
    static void RegisterTutorial()
    {
        Modal<TutorialModal>("tutorialModalPrefab", w => w._mainText = Label("text", w.transform));
        Modal<TutorialHintModal>("tutorialHintPrefab", Hint);
        Focus<FocusTargetSimple>("focusSimplePrefab", null);
        Focus<FocusTargetSelect>("focusSelectPrefab", "target");
        Focus<FocusTargetInfo>("focusInfoPrefab", "target");
        Focus<FocusTargetUiElement>("focusUiElementPrefab", "pointer");
    }

    /// <summary>
    /// The target covers the modal. With no clickable child the whole target takes the click;
    /// otherwise only the child (100 wide, at the screen centre) does, the click going up to the
    /// target, and a click elsewhere meets the modal, which waits.
    /// </summary>
    static void Focus<T>(string name, string clickable) where T : FocusTarget
    {
        Resources.RegisterPrefab("gui/tutorial/" + name, () => {
            var focus = Add<T>(name, null);
            Stretch(focus.gameObject);
            if (clickable == null)
            {
                focus.gameObject.AddComponent<Image>();
                return focus.gameObject;
            }
            var area = (RectTransform)Add<Image>(clickable, focus.transform).transform;
            area.anchorMin = area.anchorMax = new Vector2(0.5f, 0.5f);
            area.sizeDelta = new Vector2(100, 100);
            var ui = focus as FocusTargetUiElement;
            if (ui)
                ui._pointer = area;
            return focus.gameObject;
        });
    }
}

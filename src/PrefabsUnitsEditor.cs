/*
 * Registers, under "_unitsEditor/" paths, builders for the units editor's UI prefabs: a unit slot,
 * an animation list item, a timeline event pin and the modal that edits an animation event. Each
 * builder makes new GameObjects with the SceneUi helpers and stores the child components in the
 * controller's fields. Where there are buttons, the builder wires them to that controller's
 * handlers before it returns the root object. Because every call builds a new hierarchy, no built
 * object shares state with another.
 */
using UnitsEditor;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// The units editor's prefabs; the unit models it loads (units/&lt;faction&gt;/&lt;name&gt;Model, an Animator whose
/// controller holds the clips) are the battle's (PrefabsBattle.cs).
/// </summary>
public static partial class Prefabs
{
    [RuntimeInitializeOnLoadMethod]
    static void RegisterUnitsEditor()
    {
        Resources.RegisterPrefab("_unitsEditor/unitSlotPrefab", () => {
            var slot = Node("unitSlot", null, typeof(Image), typeof(Button)).AddComponent<UnitSlotController>();
            // The listener is added inside the builder, so every slot it creates already sends
            // clicks on its root Button to its own OnClick.
            slot.GetComponent<Button>().onClick.AddListener(slot.OnClick);
            slot._icon = Add<Image>("icon", slot.transform);
            slot._iconValid = Add<Image>("valid", slot.transform);
            slot._label = Label("label", slot.transform);
            return slot.gameObject;
        });
        Resources.RegisterPrefab("_unitsEditor/animationItemPrefab", () => {
            var item = Node("animationItem", null, typeof(Image)).AddComponent<AnimationItemPrefab>();
            item._button = item.gameObject.AddComponent<Button>();
            // The Button is added to the item's own root, whose Image came from Node, so the whole
            // item is the click area for OnSelect.
            item._button.onClick.AddListener(item.OnSelect);
            item._iconValid = Add<Image>("valid", item.transform);
            item._label = Label("label", item.transform);
            return item.gameObject;
        });
        Resources.RegisterPrefab("_unitsEditor/animationEventPinPrefab", () => {
            var pin = Node("pin", null, typeof(Image)).AddComponent<AnimationEventPin>();
            // Anchored at the timeline's left edge, where time 0 is.
            var rect = (RectTransform)pin.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0f, 0.5f);
            // _image is the pin's own root Image, while _pinImage is the separate "head" child
            // created on the next line.
            pin._image = pin.GetComponent<Image>();
            pin._pinImage = Add<Image>("head", pin.transform);
            pin._positionLabel = Label("position", pin.transform);
            return pin.gameObject;
        });
        Resources.RegisterPrefab("_unitsEditor/animationEventModalPrefab", () => {
            var modal = Add<AnimationEventModal>("animationEventModal", null);
            modal._dropdown = Add<Dropdown>("sound", modal.transform);
            // Dropdown shows the selected option's text in captionText, so the "caption" label
            // under the dropdown shows the chosen sound.
            modal._dropdown.captionText = Label("caption", modal._dropdown.transform);
            Button("reload", modal.transform, modal.OnReloadClip);
            Button("close", modal.transform, modal.Close);
            return modal.gameObject;
        });
    }
}

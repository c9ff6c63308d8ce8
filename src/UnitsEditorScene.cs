using System.Collections.Generic;
using UnitsEditor;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// Builds the units editor scene: the camera, the editor with the slot its unit model stands in, and the
/// Canvas with the units panel, the animation panel and the modals.
/// </summary>
public static class UnitsEditorScene
{
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        Engine.RegisterScene("unitsEditor", Build);
    }

    static void Build()
    {
        new GameObject("camera", typeof(Camera));
        var editor = new GameObject("editor").AddComponent<EditorController>();
        editor._unitSlot = new GameObject("unitSlot").transform;
        editor._unitSlot.SetParent(editor.transform, false);
        var canvas = Node("Canvas", null, typeof(Canvas), typeof(CanvasScaler)).transform;

        var units = editor._unitsPanel = Add<UnitsPanelController>("units", canvas);
        units._editor = editor;
        units._selectedColor = Color.white;
        units._unselectedColor = Color.gray;
        // Indexed by faction value; neutral and humans have no configs, so no button.
        units._factionButtons = new List<Button> { null, null };
        for (var faction = Faction.Enum.ELVES; faction <= Faction.Enum.DWARFS; faction++)
        {
            var button = Button(new Faction(faction).GetName(), units.transform, null);
            button.onClick.AddPersistentListener<int>(units.OnChangeFaction, (int)faction);
            units._factionButtons.Add(button);
        }
        units._unitsFolder = Node("list", units.transform).transform;

        var panel = editor._animPanel = Add<AnimationPanelController>("animation", canvas);
        panel._editor = editor;
        // The dropdown and the controls start active: their Awake hides them until a unit is picked.
        var dropdown = panel._dropdown = Add<AnimationDropdown>("clips", panel.transform);
        dropdown._panel = panel;
        dropdown._button = Button("show", dropdown.transform, dropdown.OnShowDropdown);
        dropdown._items = Node("items", dropdown.transform).transform;
        dropdown._speedLabel = Label("speed", dropdown.transform);
        var controls = panel._controls = Add<AnimationControls>("controls", panel.transform);
        controls._lowerBound = Label("lower", controls.transform);
        controls._upperBound = Label("upper", controls.transform);
        controls._slider = Add<Slider>("slider", controls.transform);
        controls._slider.onValueChanged.AddListener(value => controls.SetAnimationPosition());
        controls._playbackIcon = Button("play", controls.transform, controls.Play).image;
        controls._repeatIcon = Button("repeat", controls.transform, controls.Repeat).image;
        Button("addEvent", controls.transform, controls.OnCreateEvent);
        var events = Node("events", controls.transform);
        var timeline = (RectTransform)events.transform;
        timeline.sizeDelta = new Vector2(600, 20);
        // The lower and upper marks stand at the timeline's two ends.
        controls._lowerBound.transform.localPosition = new Vector3(timeline.rect.xMin, 0, 0);
        controls._upperBound.transform.localPosition = new Vector3(timeline.rect.xMax, 0, 0);
        controls._events = events.transform;
        Button("save", panel.transform, panel.OnSaveAnimation);

        var modals = Node("modals", canvas, typeof(Modals));
        Stretch(modals);
        var blocker = Node("inputBlocker", modals.transform, typeof(Image), typeof(ModalsInputBlocker));
        Stretch(blocker);
        modals.GetComponent<Modals>()._inputBlocker = blocker;
    }
}

// Units editor: what the unitsEditor scene does, driven through the handlers its controls call.
using System.IO;
using System.Linq;
using UnitsEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UnitsEditorTests
{
    /// <summary>
    /// Splits the path at the first slash: the part before it names a root object of the active
    /// scene, and the rest is passed to Transform.Find. For example, "Canvas/animation/controls"
    /// gives root "Canvas" and the path "animation/controls". A path without a slash makes
    /// Substring(0, -1) throw, and an unknown root makes First throw.
    /// </summary>
    static Transform At(string path)
    {
        int slash = path.IndexOf('/');
        var root = SceneManager.GetActiveScene().GetRootGameObjects().First(r => r.name == path.Substring(0, slash)).transform;
        return root.Find(path.Substring(slash + 1));
    }

    static void Click(string path)
    {
        // Calls the button's handlers directly, then advances one frame so their effects are
        // visible.
        At(path).GetComponent<Button>().onClick.Invoke();
        Engine.Step(1);
    }

    /// <summary>
    /// Controls, Events and Modal are looked up again on every access, so they stay valid after the
    /// scene is reloaded.
    /// </summary>
    static AnimationControls Controls => At("Canvas/animation/controls").GetComponent<AnimationControls>();
    static Transform Events => Controls._events;
    static AnimationEventModal Modal => At("Canvas/modals").GetComponentInChildren<AnimationEventModal>();

    // A fresh start keeps the working directory (the configs written before) unless asked for a new one.
    static void Start(bool fresh = true)
    {
        Scene.Boot();
        // A fresh start creates persistentDataPath if needed and makes it the current directory,
        // so the relative "configs/..." paths in these tests resolve inside it.
        if (fresh)
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Application.persistentDataPath).FullName);
        SceneManager.LoadScene("unitsEditor");
        Engine.Step(1);
    }

    static void Pick(string faction, string unit, string clip)
    {
        // Each click advances a frame, so the unit list, clip list and clip are in place before
        // the next click.
        Click("Canvas/units/" + faction);
        Click("Canvas/units/list/" + unit);
        Click("Canvas/animation/clips/show");
        Click("Canvas/animation/clips/items/" + clip);
    }

    static AnimationEventPin AddEvent(float at)
    {
        Controls._slider.value = at;
        Click("Canvas/animation/controls/addEvent");
        // The new pin is taken to be the last child of the events container, which holds as long
        // as adding appends it at the end.
        return Events.GetChild(Events.childCount - 1).GetComponent<AnimationEventPin>();
    }

    [Fact]
    public void FirstStartCopiesConfigsThenPicksFactionUnitAndClip()
    {
        Start();
        // After the first start, a configs.xml exists for each of the four factions.
        Assert.All(new[] { "elves", "orcs", "undead", "dwarfs" }, f => Assert.True(File.Exists("configs/" + f + "/configs.xml")));
        Assert.Equal("Ogre", At("Canvas/units/list").GetChild(5).name);
        Pick("dwarfs", "Mammoth", "Hitted");
        Assert.Equal(8, At("Canvas/units/list").childCount);
        Assert.NotNull(At("editor/unitSlot/MammothModel"));
        Assert.Equal("Speed multiplier: 1.5", At("Canvas/animation/clips/speed").GetComponent<Text>().text);
        // After a clip is picked, only its item stays active in the clip list.
        Assert.Equal(new[] { "Hitted" }, At("Canvas/animation/clips/items").Cast<Transform>().Where(i => i.gameObject.activeSelf).Select(i => i.name));
        Assert.True(Controls.gameObject.activeInHierarchy);
    }

    [Fact]
    public void PlayFiresEventsUpToTheClipEndLoopsPausesAndStops()
    {
        Start();
        Pick("orcs", "Ogre", "Idle");
        var source = AddEvent(1f).GetComponent<AudioSource>();
        // The event's sound is given a length of one second before playback.
        source.clip.length = 1f;
        Modal.Close();
        Controls._slider.value = 0.5f;
        // With repeat on, playback runs for a number of frames scaled by GetAnimationLength.
        // During playback the sound is playing and the slider is locked. A second click on play
        // stops the sound.
        Click("Canvas/animation/controls/repeat");
        Click("Canvas/animation/controls/play");
        Engine.Step((int)(10 * Controls.GetAnimationLength()) + 1);
        Assert.True(source.isPlaying);
        Assert.False(Controls._slider.interactable);
        Click("Canvas/animation/controls/play");
        Assert.False(source.isPlaying);
        Click("Canvas/animation/controls/repeat");
        // With repeat off, playback reaches the clip end and stops, so the slider becomes usable
        // again.
        Click("Canvas/animation/controls/play");
        Engine.Step((int)(20 * Controls.GetAnimationLength()) + 1);
        Assert.True(Controls._slider.interactable);
    }

    [Fact]
    public void EventsChangeSoundMoveByFramesAndAreSelectedAndDeleted()
    {
        Start();
        Pick("orcs", "Ogre", "Hitted");
        var pin = AddEvent(0.4f);
        var sound = (SoundEvent)pin.GetEvent();
        // Choosing option 3 in the dropdown sets the event's clip to that option's name.
        Modal._dropdown.value = 3;
        Assert.Equal(Modal._dropdown.options[3].text, sound._clip.name);
        // An empty file with the clip's name is written under persistentDataPath/sounds. After
        // OnReloadClip, the clip's file points there. The pin's AudioSource and the event share
        // the one clip object that GetClip returns.
        string file = Directory.CreateDirectory(Application.persistentDataPath + "/sounds").FullName + "/" + sound._clip.name;
        File.WriteAllText(file, "");
        Modal.OnReloadClip();
        Assert.Same(EditorController.GetClip(sound._clip.name), pin.GetComponent<AudioSource>().clip);
        Assert.Same(sound._clip, pin.GetComponent<AudioSource>().clip);
        Assert.Equal(file, sound._clip.file);
        Modal.Close();
        Engine.Step(1);

        // Drag: press on the pin, move the pointer to the "upper" element and advance a frame. The
        // pin follows the pointer's x to two decimals.
        Input.mousePosition = pin.transform.position;
        pin.OnPointerDown(null);
        Input.mousePosition = At("Canvas/animation/controls/upper").position;
        Engine.Step(1);
        Assert.Equal(Input.mousePosition.x, pin.transform.position.x, 2);
        pin.OnPointerUp(null);
        // On release the position snaps to thirtieths of the clip. For a length of 0.96, the
        // expected position is round(28.8) / 30 = 29/30 ≈ 0.9667, and the pin's anchored x is 600
        // × 0.9667 / 0.96 ≈ 604.2.
        float t = sound.GetPosition(), length = Controls.GetAnimationLength();
        Assert.Equal(System.MathF.Round(length * 30) / 30, t, 3);
        Assert.Equal(600 * t / length, ((RectTransform)pin.transform).anchoredPosition.x, 2);

        // The first click shows the time label, with t divided by 1.5. The second click hides it
        // and opens no second modal. The third click selects the pin so that Delete removes it
        // within two frames.
        pin.OnPointerClick(null);
        Assert.Equal(AnimationControls.FormatTime(t / 1.5f), pin._positionLabel.text);
        Assert.True(pin._positionLabel.gameObject.activeSelf);
        pin.OnPointerClick(null);
        Assert.False(pin._positionLabel.gameObject.activeSelf);
        Assert.Single(At("Canvas/modals").GetComponentsInChildren<AnimationEventModal>());
        pin.OnPointerClick(null);
        Input.PressKey(KeyCode.Delete);
        Engine.Step(2);
        Assert.Equal(0, Events.childCount);
    }

    [Fact]
    public void SavedEventsAreReadBackAndSavedAgain()
    {
        Start();
        Pick("orcs", "Ogre", "Attack");
        var position = ((SoundEvent)AddEvent(0.25f).GetEvent()).GetPosition();
        Modal.Close();
        Click("Canvas/animation/save");

        // Restarts without resetting the directory, so the configs saved above are read back. The
        // event's position survives to four decimals, and its clip resolves to the BattleDefeat
        // clip object.
        Start(false);
        Pick("orcs", "Ogre", "Attack");
        var sound = (SoundEvent)Events.GetChild(0).GetComponent<AnimationEventPin>().GetEvent();
        Assert.Equal(position, sound.GetPosition(), 4);
        Assert.Same(EditorController.GetClip("BattleDefeat"), sound._clip);
        AddEvent(0.5f);
        Modal.Close();
        Click("Canvas/animation/save");
        var saved = File.ReadAllText("configs/orcs/configs.xml");
        Assert.Contains("<animation name=\"Attack\">", saved);
        // Splitting on "<sound " gives one more piece than there are occurrences: "a<sound b<sound
        // c" gives 3 pieces and 2 sounds. So the file holds exactly the two events, with the first
        // one not written twice.
        Assert.Equal(2, saved.Split("<sound ").Length - 1);
    }
}

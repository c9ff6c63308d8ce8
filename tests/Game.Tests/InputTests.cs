/*
 * Tests how MainInputController turns raw pointer events into UI calls. The Recorder stands in for
 * the UI and logs one name per call it receives. A press held for 2 frames gives a click, and one
 * held for 10 frames gives one long click and no click. A drag gives begin, drag and end without a
 * click, and a press by pointer 1 gives nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InputTests
{
    class Recorder : UIController
    {
        /// <summary>
        /// The calls in the order they arrived. Rotation and zoom are not logged.
        /// </summary>
        public List<string> Calls = new List<string>();
        public void OnClick(PointerEventData eventData) { Calls.Add("click"); }
        public void OnClickLong(Vector3 position) { Calls.Add("long"); }
        public void OnBeginDrag(PointerEventData eventData) { Calls.Add("begin"); }
        public void OnDrag(PointerEventData eventData) { Calls.Add("drag"); }
        public void OnEndDrag(PointerEventData eventData) { Calls.Add("end"); }
        public void OnKeyPressed(KeyCode key) { Calls.Add(key.ToString()); }
        public void OnRotation(float value) { }
        public void OnZoom(float value) { }
    }

    static (MainInputController, Recorder) Make()
    {
        var input = new GameObject("input", typeof(RectTransform)).AddComponent<MainInputController>();
        var recorder = new Recorder();
        // Make returns the controller wired to a new recorder, so each test starts with an empty
        // log.
        input.SetUIController(recorder);
        return (input, recorder);
    }

    [Fact]
    public void ShortPressIsClickAndHeldPressIsOneLongClick()
    {
        var (input, ui) = Make();
        var data = new PointerEventData();
        input.OnPointerDown(data);
        Engine.Step(2);
        input.OnPointerUp(data);
        Assert.Equal(new[] { "click" }, ui.Calls);

        input.OnPointerDown(data);
        Engine.Step(10);
        input.OnPointerUp(data);
        // The held press adds exactly one "long", with no click when it is released.
        Assert.Equal(new[] { "click", "long" }, ui.Calls);
    }

    [Fact]
    public void DragCancelsClickAndOtherPointersAreIgnored()
    {
        var (input, ui) = Make();
        var data = new PointerEventData();
        input.OnPointerDown(data);
        input.OnBeginDrag(data);
        input.OnDrag(data);
        input.OnEndDrag(data);
        input.OnPointerUp(data);
        // A second pointer (id 1) held for 10 frames produces no call at all.
        input.OnPointerDown(new PointerEventData { pointerId = 1 });
        Engine.Step(10);
        Assert.Equal(new[] { "begin", "drag", "end" }, ui.Calls);
    }
}

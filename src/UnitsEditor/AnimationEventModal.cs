/*
 * Modal for editing one sound event's clip. Create fills a dropdown with the editor's cached clip
 * names in sorted order and preselects the event's current clip. Picking another entry, or
 * reloading the chosen clip from disk, assigns that clip to the event and pushes it to the event's
 * audio source. Pressing Delete while the modal is open deletes the selected event. Closing
 * detaches the listener and clears the selection.
 */
using System.Collections.Generic;
using UnitsEditor;
using UnityEngine;
using UnityEngine.UI;

namespace UnitsEditor
{
    public class AnimationEventModal : ModalWindow
    {
        private AnimationControls _controls;
        private IAnimationEvent _event;

        public Dropdown _dropdown;
        private UnityEngine.Events.UnityAction<int> _listener;

        public static AnimationEventModal Create(AnimationControls controls, IAnimationEvent animEvent)
        {
            GameObject go = UnityHelper.CreatePrefab("_unitsEditor/animationEventModalPrefab");
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            AnimationEventModal modal = go.GetComponent<AnimationEventModal>();

            modal._controls = controls;

            modal._event = animEvent;
            // The lambda is stored so Close can remove this exact delegate later.
            modal._listener = a => modal.OnChangeClip();

            List<string> clips = EditorController.GetClipNames();
            clips.Sort();
            foreach (string name in clips)
            {
                modal._dropdown.options.Add(new Dropdown.OptionData { text = name });
            }

            var sound = animEvent as SoundEvent;
            modal._dropdown.value = -1;
			modal._dropdown.value = clips.IndexOf(sound._clip.name);
            // The listener is attached after the initial value is set, so preselecting the current
            // clip does not call OnChangeClip.
            modal._dropdown.onValueChanged.AddListener(modal._listener);

            return modal;
        }

        private void OnChangeClip()
        {
            var sound = _event as SoundEvent;
            sound._clip = EditorController.GetClip(_dropdown.options[_dropdown.value].text);
            sound.UpdateSource();
        }

        public void OnReloadClip()
        {
            // ReloadClip replaces the cached clip, so OnChangeClip must run afterwards to fetch
            // the new instance.
            EditorController.ReloadClip(_dropdown.options[_dropdown.value].text);
            OnChangeClip();
        }

        protected override void Update()
        {
            base.Update();

            if (Input.GetKeyDown(KeyCode.Delete))
            {
                _controls.DestroySelectedEvent();
            }
        }

        public override void Close()
        {
            _dropdown.onValueChanged.RemoveListener(_listener);
            _controls.SelectEvent(-1, null);
            base.Close();
        }
    }
}

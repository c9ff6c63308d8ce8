/*
 * Lets an editor scrub, play and loop one animation clip of a unit and place timed sound events on
 * it, stored in the unit's XML node. SelectUnit must come before SelectAnimation, because loading
 * events reads that node. The Animator's own speed is set to zero; Update instead advances a
 * position in clip seconds, seeks the Animator to it, moves the slider and fires the events whose
 * time was crossed. Each event lives as an AnimationEventPin child of _events, and SaveEvents
 * writes those pins back into the XML.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace UnitsEditor {

	public class AnimationControls : MonoBehaviour {
		public Text _lowerBound;
		public Text _upperBound;
		public Slider _slider;
		public Image _playbackIcon;
		public Image _repeatIcon;
		public Transform _events;
		private Animator _animator;
		private AnimationClip _clip;
		/// <summary>
		/// Clip seconds advanced per real second while playing, taken from GetSpeedMultiplier.
		/// </summary>
		private float _animationSpeed;
		/// <summary>
		/// Current playhead in clip seconds, from 0 up to the clip length.
		/// </summary>
		private float _animationPosition;
		private bool _isPlaying;
		private bool _repeat;
		private XmlNode _unitNode;
		/// <summary>
		/// Sibling index of the selected pin under _events, or -1 for none.
		/// </summary>
		private int _selectedEvent = -1;
		/// <summary>
		/// Playhead at the previous frame; together with _animationPosition it bounds the window in
		/// which events fire.
		/// </summary>
		private float _lastAnimationPosition = -1.0f;

		private void Awake() {
			gameObject.SetActive(false);
		}

		public void SelectUnit(XmlNode node) {
			_unitNode = node;
		}

		public void SelectAnimation(Animator animator, AnimationClip clip) {
			if (clip == null) return;
			_clip = clip;
			gameObject.SetActive(true);
			_lowerBound.text = FormatTime(0.0f);
			// Shows the clip length and its real playing time after the multiplier, e.g. a 1.0 s
			// clip named Walk gives "1:00 (0:50)".
			_upperBound.text = FormatTime(_clip.length) + " (" + FormatTime(_clip.length / GetSpeedMultiplier(_clip)) + ")";
			_animator = animator;
			_animator.Play(_clip.name, 0, 0.0f);
			// With the Animator frozen, Update is the only thing that moves the clip, so the
			// playhead, slider and events stay in step.
			_animator.speed = 0.0f;
			_animationSpeed = GetSpeedMultiplier(_clip);
			_animationPosition = 0.0f;
			_lastAnimationPosition = 0.0f;
			_isPlaying = false;
			_slider.interactable = true;
			// Pins of the previously shown clip are dropped before this clip's events are loaded.
			UnityHelper.DestroyChildren(_events);
			_selectedEvent = -1;
			UpdatePlaybackIcon();
			UpdateRepeatIcon();
			UpdateEvents();
		}

		private void UpdateEvents() {
			var root = _unitNode.SelectSingleNode("events");
			if (root == null) return;
			var anim = root.SelectSingleNode("animation[@name='" + _clip.name + "']");
			if (anim == null) return;
			// Only sound children become pins; a missing position attribute puts the event at 0.
			foreach (XmlNode child in anim) {
				if (child.Name == "sound") {
					var clipName = XmlHelper.GetAttr(child, "name", null);
					var position = XmlHelper.GetAttrFloat(child, "position", 0.0f);
					IAnimationEvent animEvent = new SoundEvent(EditorController.GetClip(clipName), position);
					CreateEvent(animEvent);
				}
			}
		}

		private XmlAttribute CreateAttribute(XmlDocument document, string name, string value) {
			var attr = document.CreateAttribute(name);
			attr.Value = value;
			return attr;
		}

		/// <summary>
		/// Rebuilds the events/animation node for the current clip from the pins, each expected to
		/// hold a SoundEvent. An existing node is emptied and refilled, or removed when there are
		/// no pins; a missing events or animation node is created.
		/// </summary>
		public void SaveEvents() {
			if (_unitNode == null)
				return;
			var document = _unitNode.OwnerDocument;
			var nsURI = document.DocumentElement.NamespaceURI;
			var eventNodes = new List<XmlNode>();
			foreach (Transform child in _events) {
				var pin = child.GetComponent<AnimationEventPin>();
				var soundEvt = pin.GetEvent() as SoundEvent;
				var childNode = document.CreateNode(XmlNodeType.Element, "sound", nsURI);
				childNode.Attributes.Append(CreateAttribute(document, "position", soundEvt.GetPosition().ToString()));
				// The clip name is stored without extension; UpdateEvents reads it back and passes
				// it to EditorController.GetClip.
				childNode.Attributes.Append(CreateAttribute(document, "name", System.IO.Path.GetFileNameWithoutExtension(soundEvt._clip.name)));
				eventNodes.Add(childNode);
			}
			var root = _unitNode.SelectSingleNode("events");
			if (root == null) {
				root = document.CreateNode(XmlNodeType.Element, "events", nsURI);
				_unitNode.AppendChild(root);
			}
			var node = root.SelectSingleNode("animation[@name='" + _clip.name + "']");
			if (node != null) {
				// Remove children of existing node
				while (node.FirstChild != null) {
					node.RemoveChild(node.FirstChild);
				}
				if (eventNodes.Count == 0) {
					// We can remove node safely
					root.RemoveChild(node);
					return;
				}
			} else {
				// Create new node
				node = document.CreateNode(XmlNodeType.Element, "animation", nsURI);
				node.Attributes.Append(CreateAttribute(document, "name", _clip.name));
				root.AppendChild(node);
			}
			foreach (var child in eventNodes) {
				node.AppendChild(child);
			}
		}

		public void OnUploadEvents() {
		}

		private void UploadEvents() {
		}

		public void Play() {
			_isPlaying = !_isPlaying;
			// Can move the slider and change animation position only if it is not playing
			_slider.interactable = !_isPlaying;
			UpdatePlaybackIcon();
			// Resuming from here makes an event lying exactly at the current position fire on the
			// first frame, because the window is inclusive.
			_lastAnimationPosition = _animationPosition;
			// Stop all particles, sound effects, etc.
			foreach (Transform child in _events) {
				var pin = child.GetComponent<AnimationEventPin>();
				var animEvent = pin.GetEvent();
				// Stop particles and audio
				if (!_isPlaying)
					animEvent.Stop();
			}
		}

		public void OnCreateEvent() {
			// Create SoundEvent and open dialog for configuring it
			var clips = EditorController.GetClipNames();
			if (clips.Count == 0) return;
			// A new event gets the first available clip and the slider's current time; with no
			// clips nothing is created.
			IAnimationEvent animEvent = new SoundEvent(EditorController.GetClip(clips[0]), GetAnimationPosition());
			var pin = CreateEvent(animEvent);
			SelectEvent(pin.transform.GetSiblingIndex(), animEvent);
		}

		public void Repeat() {
			_repeat = !_repeat;
			UpdateRepeatIcon();
		}

		private void UpdatePlaybackIcon() {
			_playbackIcon.sprite = UnityHelper.LoadSprite("_unitsEditor/gui/icon_" + (_isPlaying ? "pause" : "play"));
		}

		private void UpdateRepeatIcon() {
			_repeatIcon.color = _repeat ? Color.white : Color.gray;
		}

		public static string FormatTime(float time) {
			// The two digits after the colon are hundredths: 2.345 gives 2 and 34, shown as
			// "2:34".
			int seconds = Mathf.FloorToInt(time);
			int milliseconds = (int)((time - seconds) * 100);
			return seconds.ToString() + ":" + milliseconds.ToString("D2");
		}

		/// <summary>
		/// Clip names not listed fall back to 1.0.
		/// </summary>
		public static float GetSpeedMultiplier(AnimationClip clip) {
			if (clip.name == "Walk") return 2.0f;
			if (clip.name == "Attack") return 1.2f;
			if (clip.name == "Ability1") return 1.2f;
			if (clip.name == "Hitted") return 1.5f;
			if (clip.name == "Death") return 1.2f;
			if (clip.name == "Idle") return 1.0f;
			return 1.0f; // Can be one (StandUp, HitSpell, FindingWay)
		}

		public float GetAnimationSpeed() {
			return _animationSpeed;
		}

		public float GetAnimationLength() {
			return _clip.length;
		}

		private float GetAnimationPosition() {
			// The slider value is a 0..1 fraction of the clip, e.g. 0.5 of a 2 s clip is 1 s.
			return _slider.value * GetAnimationLength();
		}

		public void SetAnimationPosition() {
			_animationPosition = _slider.value * GetAnimationLength();
			_lastAnimationPosition = _animationPosition;
			float sample = _animationPosition / GetAnimationLength();
			// Animator.Play takes normalized time, so the seek uses the fraction rather than
			// seconds.
			_animator.Play(_clip.name, 0, sample);
		}

		private void Update() {
			if (_animator == null) return;
			if (Input.GetKeyDown(KeyCode.Escape)) {
				// Deselect everything
				foreach (Transform child in _events) {
					child.GetComponent<AnimationEventPin>().Select(false);
				}
				_selectedEvent = -1;
			}
			if (_isPlaying) {
				float length = GetAnimationLength();
				// With multiplier 1.2 and a 0.02 s frame, the playhead moves 0.024 clip seconds.
				_animationPosition += Time.deltaTime * GetAnimationSpeed();
				// Process animation event
				foreach (Transform child in _events) {
					var pin = child.GetComponent<AnimationEventPin>();
					var animEvent = pin.GetEvent();
					// An event fires when it lies in the inclusive window between last frame's
					// position and this frame's (past the end on the frame that wraps).
					if (_lastAnimationPosition <= animEvent.GetPosition() && _animationPosition >= animEvent.GetPosition()) {
						animEvent.Invoke();
					}
				}
				// Past the end the playhead wraps to 0. Without repeat, Play toggles playback off,
				// stopping the events, and the method returns before the Animator and slider are
				// moved.
				if (_animationPosition > length) {
					_lastAnimationPosition = 0.0f;
					_animationPosition = 0.0f;
					if (!_repeat) {
						Play();
						return;
					}
				}
				float sample = _animationPosition / length;
				_animator.Play(_clip.name, 0, sample);
				_slider.value = sample;
				_lastAnimationPosition = _animationPosition;
			}
		}

		public AnimationEventPin CreateEvent(IAnimationEvent animEvent) {
			var pin = AnimationEventPin.CreateSound(this, animEvent);
			animEvent.Prepare(pin.gameObject);
			return pin;
		}

		public void SelectEvent(int index, IAnimationEvent animEvent) {
			foreach (Transform child in _events) {
				// Another pin is clicked
				var pin = child.GetComponent<AnimationEventPin>();
				// Clicking the selected pin again deselects every pin; clicking another pin
				// selects only that one.
				pin.Select(index == child.GetSiblingIndex() && index != _selectedEvent);
			}
			_selectedEvent = index != _selectedEvent ? index : -1;
			// The configuration modal opens only when a pin has just become selected and an event
			// was passed in.
			if (animEvent != null && _selectedEvent == index) {
				Modals.Open(AnimationEventModal.Create(this, animEvent));
			}
		}

		public void DestroySelectedEvent() {
			if (_selectedEvent < 0) return;
			// The stored value is a sibling index, so it points at the right pin only while the
			// child order under _events is unchanged since selection.
			Destroy(_events.GetChild(_selectedEvent).gameObject);
			_selectedEvent = -1;
		}

		private class AnimationEventsSorter : IComparer<AnimationEvent> {		
			public int Compare(AnimationEvent i1, AnimationEvent i2) {
				return i1.time.CompareTo(i2.time);
			}
		}

	}

}

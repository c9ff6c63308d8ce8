/*
 * Shows a unit's animation clips as a collapsible list. SetAnimations builds one item per clip
 * longer than 0.1 s, selects the controller's first clip and reveals the list. OnShowDropdown
 * expands it and makes the items clickable. OnSelectClip collapses it to the chosen clip, shows
 * that clip's speed multiplier with one decimal and passes the clip on to the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnitsEditor {

	public class AnimationDropdown : MonoBehaviour {
		public AnimationPanelController _panel;
		public Transform _items;
		public Button _button;
		public Text _speedLabel;

		public void Awake() {
			gameObject.SetActive(false);
		}

		public void SetAnimations(Animator animator) {
			UnityHelper.DestroyChildren(_items);
			foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips) {
				// Clips of 0.1 s or shorter get no item.
				if (clip.length > 0.1f) AnimationItemPrefab.Create(this, clip);
			}
			OnSelectClip(animator.runtimeAnimatorController.animationClips[0]);
			gameObject.SetActive(true);
		}

		public void OnShowDropdown() {
			_button.interactable = false;
			foreach (Transform child in _items) {
				var script = child.GetComponent<AnimationItemPrefab>();
				script.gameObject.SetActive(true);
				script._button.interactable = true;
			}
		}

		public void OnSelectClip(AnimationClip clip) {
			_button.interactable = true;
			_speedLabel.text = "Speed multiplier: " + AnimationControls.GetSpeedMultiplier(clip).ToString("F1");
			foreach (Transform child in _items) {
				var script = child.GetComponent<AnimationItemPrefab>();
				script.gameObject.SetActive(script.GetClip() == clip);
				script._button.interactable = false;
			}
			_panel.SelectAnimation(clip);
		}

	}

}

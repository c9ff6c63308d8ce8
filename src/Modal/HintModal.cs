/*
 * Hint popups that show a title, a description and an icon at a given canvas position, for
 * artifacts, abilities or free text. The public factories only pick the prefab and the texts, and
 * all of them pass through one protected Create. Opening and closing each play a notification
 * sound.
 */
using Modal;
using UnityEngine;
using UnityEngine.UI;

namespace Modal {
    public class HintModal : AnchoredModal {
        public Text _infoText;
        public Image _icon;

        /// <summary>
        /// Shared setup for every hint. Subclasses reuse it with their own prefab and then fill in
        /// their extra fields.
        /// </summary>
        protected static HintModal Create(string prefabName, string mainText, string infoText, Sprite sprite, Vector2 anchoredPosition) {
            var modal = CreateModal<HintModal>(prefabName);
            modal._mainText.text = mainText;
            modal._infoText.text = infoText;
            modal._icon.sprite = sprite;
            modal._anchoredPosition = anchoredPosition;
            return modal;
        }

        public override void Open() {
            base.Open();
            AudioManager.Play(AudioSound.Notification, null);
        }

        public override void Close() {
            base.Close();
            // The close sound plays after the base close has run.
            AudioManager.Play(AudioSound.NotificationClose, null);
        }

        public static HintModal CreateArtifact(Artifact artifact, Sprite sprite, Vector2 position) {
            return Create("artifactHintPrefab", artifact.GetLocalizedName(), artifact.GetLocalizedInfo(), sprite, position);
        }

        public static HintModal CreateAbility(PassiveAbility ability, Sprite sprite, Vector2 position) {
            return Create("abilityHintPrefab", ability.GetLocalizedName(), ability.GetLocalizedInfo(), sprite, position);
        }

        /// <summary>
        /// Free-text hints reuse the ability hint prefab.
        /// </summary>
        public static HintModal Create(string title, string info, Sprite sprite, Vector2 position) {
            return Create("abilityHintPrefab", title, info, sprite, position);
        }
    }
}

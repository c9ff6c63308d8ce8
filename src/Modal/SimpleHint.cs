/*
 * A text-only hint whose background widens to fit its text. It can close itself after a given
 * number of seconds, and with no interval it stays until it is closed some other way.
 */
using UnityEngine;
using UnityEngine.UI;
using Modal;

namespace Modal {
    public class SimpleHint : HintModal {
        public RectTransform _background;
        private float _startTime;
        private float _interval;
        private bool _checkTimeout;

        public SimpleHint() {
        }

        public static SimpleHint Create(string text, Vector2 anchoredPosition, float interval = 0f) {
            var modal = CreateModal<SimpleHint>("simpleHintPrefab");
            modal._mainText.text = text;
            modal._anchoredPosition = anchoredPosition;
            // An interval of zero or less turns the timeout off.
            modal._checkTimeout = interval > 0f;
            modal._interval = interval;
            modal._startTime = Time.time;
            return modal;
        }

        public void Start() {
            // Widens the background by half the text's preferred width, on top of its size in the
            // prefab.
            _background.sizeDelta += new Vector2(_mainText.preferredWidth / 2f, 0f);
        }

        protected override void Update() {
            base.Update();
            
            // With an interval of 3 created at time 10, this closes on the first frame after 13.
            // The closing check and the cleared flag stop Close from running twice.
            if (_checkTimeout && !_isClosing && (_interval + _startTime < Time.time)) {
                Close();
                _checkTimeout = false;
            }
        }
    }
}

/*
 * Draggable marker for one sound event on the animation timeline. Its x position is the event time
 * divided by the animation length, times the parent's width. Pressing starts a drag that follows
 * the mouse, clamped to the parent. Releasing converts the pixel x back into seconds, stores it on
 * the event, where it snaps to a frame, and redraws the pin at the snapped time. Clicking selects
 * the event in the controls by the pin's sibling index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnitsEditor
{
    public class AnimationEventPin : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        private IAnimationEvent _event;
        private RectTransform _rectTransform;
        private AnimationControls _controls;

        public Image _image;
        public Image _pinImage;
        public Text _positionLabel;

        private float _originPosition;
        private float _originMousePosition;
        private bool _isDragging;
        private float _parentWidth;

        public static AnimationEventPin CreateSound(AnimationControls controls, IAnimationEvent animEvent)
        {
            GameObject go = UnityHelper.CreatePrefab("_unitsEditor/animationEventPinPrefab", controls._events);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            AnimationEventPin pin = go.GetComponent<AnimationEventPin>();


            pin._event = animEvent;

            pin._rectTransform = pin.transform as RectTransform;
            pin._controls = controls;

            var sound = animEvent as SoundEvent;

            // The pin gets its own AudioSource loaded with the event's clip.
            AudioSource audioSource = pin.gameObject.AddComponent<AudioSource>();
            audioSource.clip = sound._clip;

            RectTransform rect = pin.transform.parent.transform as RectTransform;
            // Width is read once at creation and reused for every position conversion afterwards.
            pin._parentWidth = rect.rect.width;
            pin.SetPosition(sound.GetPosition() / controls.GetAnimationLength());

            return pin;
        }

        public IAnimationEvent GetEvent()
        {
            return _event;
        }

        private void SetPosition(float relativePosition)
        {
            _rectTransform.anchoredPosition = new Vector3(_parentWidth * relativePosition, 0, 0);
            // The label shows the real playback time at the animation speed, as the upper bound does.
            _positionLabel.text = AnimationControls.FormatTime(_event.GetPosition() / _controls.GetAnimationSpeed());
        }

        public void Select(bool selected)
        {
            // Red when selected, dark grey otherwise; the time label is visible only for the
            // selected pin.
            Color color = selected ? new Color(225f / 255f, 0, 0) : new Color(60f / 255f, 60f / 255f, 60f / 255f);
            _image.color = color;
            _pinImage.color = color;
            _positionLabel.gameObject.SetActive(selected);
        }

        #region Mouse interaction

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            _controls.SelectEvent(transform.GetSiblingIndex(), _event);
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            _isDragging = true;

            _originMousePosition = Input.mousePosition.x;
            // Drag offsets are measured from these values, recorded at press time.
            _originPosition = _rectTransform.anchoredPosition.x;
        }

        public void OnPointerUp(PointerEventData pointerEventData)
        {
            _isDragging = false;

            float relativePositionX = _rectTransform.anchoredPosition.x / _parentWidth;
            // Example: width 300, length 2 s, pin at x 160 gives 0.533 and 1.067 s, which snaps to
            // 32/30 s, so the pin redraws at x 160.
            _event.SetPosition(relativePositionX * _controls.GetAnimationLength());
            SetPosition(_event.GetPosition() / _controls.GetAnimationLength());
        }

        void Update()
        {
            if (!_isDragging)
            {
                return;
            }

			float dx = Input.mousePosition.x - _originMousePosition;
            // Only the pin moves while dragging; the event keeps its old time until the button is
            // released.
            float x = Mathf.Clamp(_originPosition + dx, 0, _parentWidth);

            _rectTransform.anchoredPosition = new Vector3(x, 0, 0);

        }

        #endregion
    }
}

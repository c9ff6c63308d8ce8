/*
 * Runs a queue of tutorial steps in one modal. Callers enqueue FocusProperties with AddTarget
 * before opening. Open sizes the modal to its parent, adds a focus effect to the camera and shows
 * the first step. Each Close destroys the current step and opens the next, and it removes the
 * effect and closes the window only when the queue is empty. The focus radius is 1 for steps with
 * a hex and 0 for the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using PostFX;

namespace Tutorial
{
    public class TutorialModal : CallbackWindow
    {
        private Queue<FocusProperties> _props = new Queue<FocusProperties>();
        private FocusEffect _highlightEffect;
        private FocusTarget _currentTarget;

        public static TutorialModal Create()
        {
            TutorialModal tutorialModal = UnityHelper.CreatePrefab("gui/modals/tutorialModalPrefab", null).GetComponent<TutorialModal>();
            tutorialModal._breakable = false;
            return tutorialModal;
        }

        public void AddTarget(FocusProperties props)
        {
            _props.Enqueue(props);
        }

        private FocusTarget UnrollFocusTarget(FocusProperties props)
        {
            // Any target type other than select, info or ui, including a missing match, falls back
            // to the simple step, which advances on a click.
            string type = props._attributes["target"];
            if (type == "select")
            {
                return FocusTargetSelect.Create(this, props);
            }
            else if (type == "info")
            {
                return FocusTargetInfo.Create(this, props);
            }
            else if (type == "ui")
            {
                return FocusTargetUiElement.Create(this, props);
            }
            return FocusTargetSimple.Create(this, props);
        }

        private void OnTargetChange()
        {
            if (_highlightEffect != null && _currentTarget.HighlightTarget() == false)
            {
                _highlightEffect.ChangeRadius(0f);
            }
            else if (_highlightEffect != null && _currentTarget.HighlightTarget() == true)
            {
                _highlightEffect.ChangeRadius(1f);
            }
        }

        public override void Open()
        {
            base.Open();
            RectTransform tr = transform as RectTransform;
            tr.sizeDelta = (transform.parent as RectTransform).sizeDelta;
            _highlightEffect = CameraController.GetCamera().AddEffect<FocusEffect>() as FocusEffect;
            // Dequeue throws on an empty queue, so at least one target must be added before Open.
            _currentTarget = this.UnrollFocusTarget(_props.Dequeue());
            _currentTarget.Open();
            OnTargetChange();
        }

        public override void Close()
        {
            // The current step is destroyed before the next is built, so only one step prefab
            // exists at a time.
            if (_currentTarget)
            {
                _currentTarget.Close();
            }
            if (_props.Count > 0)
            {
                _currentTarget = this.UnrollFocusTarget(_props.Dequeue());
                _currentTarget.Open();
                OnTargetChange();
            }
            else
            {
                // The camera effect is removed before the window itself closes, and only after the
                // last step.
                if (_highlightEffect)
                {
                    _highlightEffect.Destroy();
                }
                base.Close();
            }
        }
    }
}

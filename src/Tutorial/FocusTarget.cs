/*
 * Tutorial steps instantiated from gui/tutorial prefabs under a TutorialModal, each holding the
 * modal and the FocusProperties that describe it. A click goes through OnClick, which runs the
 * step's callback. The simple and UI-element steps then close the modal, which swaps in the next
 * queued step. The UI-element step places a pointer from numeric attributes that CreateProps
 * stores as strings.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tutorial
{
    /// <summary>
    /// One step of a tutorial modal: a prefab under the modal that shows the step's text, brings
    /// the focused hex to the screen centre, and takes the click that advances the modal.
    /// </summary>
    public class FocusTarget : MonoBehaviour, IPointerClickHandler
    {
        protected TutorialModal _modal;
        protected FocusProperties _props;
        bool _closed;

        public static T CreateFocus<T>(TutorialModal modal, FocusProperties props, string prefabName) where T : FocusTarget
        {
            // GetComponent<T> returns null when the prefab lacks a T component, so prefabName has
            // to match T.
            T result = UnityHelper.CreatePrefab("gui/tutorial/" + prefabName, modal.transform).GetComponent<T>();
            result._modal = modal;
            result._props = props;
            return result;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }

        public virtual void OnClick()
        {
            if (_props._callback != null)
            {
                _props._callback();
            }
        }

        // A closed step ignores further clicks, so one click never skips two steps.
        public bool IsValid()
        {
            return !_closed;
        }

        public bool HighlightTarget()
        {
            return _props._hex != null;
        }

        public void Open()
        {
            _modal._mainText.text = Localization.Get(_props._attributes["text"]);
            // The focus effect highlights the screen centre, so the camera brings the hex there.
            if (_props._hex != null)
            {
                CameraController.GetCamera().Move(_props._hex.transform.position);
            }
        }

        public void Close()
        {
            // The flag is set before Destroy because Unity destroys the object only at the end of
            // the frame, and clicks can still arrive until then.
            _closed = true;
            Destroy(gameObject);
        }
    }

    public class FocusTargetSimple : FocusTarget
    {
        public static FocusTargetSimple Create(TutorialModal modal, FocusProperties props)
        {
            return FocusTarget.CreateFocus<FocusTargetSimple>(modal, props, "focusSimplePrefab");
        }

        public override void OnClick()
        {
            if (this.IsValid () == false)
            {
                return;
            }
            // The callback runs before the modal closes, so the step's game action happens before
            // the next step opens.
            base.OnClick();
            this._modal.Close();
        }
    }

    public class FocusTargetUiElement : FocusTarget
    {
        public RectTransform _pointer;

        public static FocusTargetUiElement Create(TutorialModal modal, FocusProperties props)
        {
            FocusTargetUiElement result = FocusTarget.CreateFocus<FocusTargetUiElement>(modal, props, "focusUiElementPrefab");
            // float.Parse uses the current culture, as ToString does in CreateProps, so values
            // written by CreateProps parse back within the same culture.
            Vector2 pos = new Vector2(float.Parse(props._attributes["positionX"]), float.Parse(props._attributes["positionY"]));
            Vector2 anchor = new Vector2(float.Parse(props._attributes["anchorX"]), float.Parse(props._attributes["anchorY"]));
            result._pointer.anchoredPosition = pos;
            result._pointer.anchorMin = anchor;
            result._pointer.anchorMax = anchor;

            return result;
        }

        public static FocusProperties CreateProps(string text, Vector2 position, Vector2? anchor)
        {
            // Without an anchor the pointer is anchored at the centre. anchorMin and anchorMax get
            // the same point, so the pointer keeps its size and does not stretch.
            Vector2 myAnchor = anchor.HasValue ? anchor.Value : new Vector2(0.5f, 0.5f);
            // No hex is given, so HighlightTarget is false and Open does not move the camera.
            FocusProperties props = new FocusProperties(null);
            props._attributes["target"] = "ui";
            props._attributes["text"] = text;
            props._attributes["positionX"] = position.x.ToString();
            props._attributes["positionY"] = position.y.ToString();
            props._attributes["anchorX"] = myAnchor.x.ToString();
            props._attributes["anchorY"] = myAnchor.y.ToString();
            return props;
        }

        public override void OnClick()
        {
            if (this.IsValid () == false)
            {
                return;
            }
            base.OnClick();
            this._modal.Close();
        }
    }
}

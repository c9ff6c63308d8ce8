/*
 * A hint modal built from tutorialHintPrefab with its text, anchored position and an optional
 * callback. The callback runs each time Destroy runs, before the base teardown.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Modal
{
    public class TutorialHintModal : HintModal
    {
        private Callback _callback;

        public static TutorialHintModal Create(string mainText, Vector2 anchoredPosition, Callback callback = null)
        {
            TutorialHintModal modal = ModalWindow.CreateModal<TutorialHintModal>("tutorialHintPrefab");
            modal._mainText.text = mainText;
            modal._anchoredPosition = anchoredPosition;
            modal._callback = callback;
            return modal;
        }

        override protected void Destroy()
        {
            if (_callback != null)
            {
                _callback();
            }
            base.Destroy();
        }
    }
}

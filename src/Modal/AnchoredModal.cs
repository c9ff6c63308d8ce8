/*
 * Modal that places itself at the stored _anchoredPosition each time its transform is reset, after
 * the base reset has run.
 */
using UnityEngine;

namespace Modal
{
    public class AnchoredModal : ModalWindow
    {
        protected Vector2 _anchoredPosition;

        public override void ResetTransform()
        {
            base.ResetTransform();
            transform.localPosition = _anchoredPosition;
        }
    }
}

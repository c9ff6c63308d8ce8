/*
 * A terrain palette slot whose first child is its item, so it reacts to the pointer once that
 * child exists. Every click clears all terrain slots through the editor's OnCancel. The base class
 * then marks this slot selected unless it already was, so a second click deselects it. A selected
 * slot turns opaque red, and the others are white.
 */
using UnityEngine;

namespace MapEditor
{
    public class TerrainSlotController : SlotController
    {
        /**************
         * Variables:
         *************/
        public TerrainEditorController _terrainEditor;

        /**************
         * Public:
         *************/
        protected override void Awake()
        {
            base.Awake();
            _item = transform.GetChild(0).gameObject;
        }

        protected override void SelectItem(int index)
        {
            _terrainEditor.OnCancel(false);
        }

        protected override void SetStateImage(UIState state)
        {
            switch (state)
            {
                case UIState.SELECTED: _image.color = new Color(1f, 0f, 0f, 1f); break;
                case UIState.HOVER: _image.color = new Color(1f, 1f, 1f, 0.8f); break;
                default: _image.color = new Color(1f, 1f, 1f, 1f); break;
            }
        }
    }
}

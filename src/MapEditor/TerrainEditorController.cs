/*
 * The terrain painting tool of the map editor. The current brush is chosen by palette slots: the
 * erase slot, the trees slot, or a texture slot whose sibling index is the terrain type. A click,
 * or each drag step, applies the chosen brush at the given position with the current brush size. A
 * drag starts only when some slot is selected, and OnCancel clears every slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    public class TerrainEditorController : PanelItem, UIEditor
    {
        /**************
         * Variables:
         *************/
        public EditorController _editor;
        private int _brushSize;
        public Slider _brushSlider;
        public Transform _textureSlots;
        public TerrainSlotController _treesSlot;
        public TerrainSlotController _eraseSlot;

        private void Start()
        {
            // The brush size starts at 1, whatever the slider shows, until the slider first
            // changes.
            _brushSize = 1;
            _brushSlider.onValueChanged.AddListener((float _) => { OnBrushSizeChanged(_brushSlider); });
        }

        public void OnBrushSizeChanged(Slider slider)
        {
            // The slider's float value is truncated, so 2.7 gives a brush size of 2.
            _brushSize = (int)slider.value;
        }

        public void OnRandomizeTerrainStyle()
        {
            if (_editor.GetMapType() == MapType.BATTLE)
                return;
            var map = _editor.GetWorldMap();
            map.RandomizeTerrainStyles();
        }

        public TerrainType GetSelectedTerrainType()
        {
            foreach (Transform child in _textureSlots)
            {
                // The first selected slot in child order wins. Its sibling index is cast to
                // TerrainType, so the order of the texture slots must follow the enum's order.
                int index = child.transform.GetSiblingIndex();
                var controller = child.GetComponent<TerrainSlotController>();
                if (controller.IsSelected())
                    return (TerrainType)index;
            }

            return TerrainType.NONE;
        }

        public virtual void OnClick(Vector3 position)
        {
            var terrainType = GetSelectedTerrainType();

            // If more than one slot is selected, erase takes priority over trees, and trees over a
            // texture.
            if (_eraseSlot.IsSelected())
            {
                _editor.EraseEnvironment(_brushSize, position);
            }
            else if (_treesSlot.IsSelected())
            {
                _editor.PaintTrees(_brushSize, position);
            }
            else if (terrainType != TerrainType.NONE)
            {
                _editor.PaintTerrain(terrainType, _brushSize, position);
                // The world map's water texture is refreshed after every terrain paint, including
                // each drag step, since OnDrag calls OnClick.
                if (_editor.GetMapType() == MapType.WORLD)
                    _editor.GetWorldMap().UpdateWaterTexture();
            }
        }

        public virtual void OnCancel(bool forced)
        {
            _treesSlot.SetState(UIState.NONE);
            _eraseSlot.SetState(UIState.NONE);

            foreach (Transform child in _textureSlots)
            {
                var controller = child.GetComponent<SlotController>();
                controller.SetState(UIState.NONE);
            }
        }

        public bool OnBeginDrag(Vector3 position)
        {
            // Returning false here tells the caller not to start a drag when no brush slot is
            // selected.
            return GetSelectedTerrainType() != TerrainType.NONE
                || _treesSlot.IsSelected()
                || _eraseSlot.IsSelected();
        }

        public void OnDrag(Vector3 position)
        {
            OnClick(position);
        }

        public void OnEndDrag(Vector3 position) { }

        public void OnKeyPressed(KeyCode key) { }
    }
}

/*
 * A floating inspector that follows the selected map object on screen and exposes its editable
 * properties. SetTarget decides which controls appear: scale only for environment objects, owner
 * only for owned objects that have an owner, and the army and town panels only when those
 * components exist. It also loads each control's current value. The listeners registered in Awake
 * write later changes back to the target. Update moves the panel every frame to the target's
 * screen position, and OnPlayersChanged rebuilds the owner list from the player objects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MapEditor
{
    public class SelectionVisualizerController : MonoBehaviour
    {
        /**************
         * Variables:
         *************/
        public EditorController _editor;
        public BoundingBoxController _bbox;
        public Transform _players;

        private Vector3 _screenOffset;
        private GameObjectController _target;
        public Dropdown _ownershipDropdown;
        public ArmySelectionController _armySelector;
        public TownSelectionController _townSelector;
        public Slider _rotationSlider;
        public Slider _scaleSlider;
        public Canvas _canvas;

        /**************
         * Public:
         *************/
        private void Awake()
        {
            var offsetY = 10.0f;
            var rect = _canvas.GetComponent<RectTransform>();
            // Subtracting half the canvas size makes a screen point relative to the canvas centre,
            // and the extra 10 on y places the panel 10 units lower. For an 800x600 canvas the
            // offset is (400, 310).
            _screenOffset = new Vector3(rect.rect.width * 0.5f, rect.rect.height * 0.5f + offsetY, 0.0f);

            _rotationSlider.onValueChanged.AddListener((float _) => { OnRotationChange(); });
            _scaleSlider.onValueChanged.AddListener((float _) => { OnScaleChange(); });
            _ownershipDropdown.onValueChanged.AddListener((int _) => { OnOwnershipChanged(_ownershipDropdown); });
        }

        private void Update()
        {
            if (_target != null)
            {
                var point = _editor.GetScreenSpacePosition(_target.transform.position);
                // Dividing by the scale factor converts screen pixels into canvas units before the
                // offset is subtracted.
                transform.localPosition = (point / _canvas.scaleFactor) - _screenOffset;
            }
        }

        public void Refresh()
        {
            _bbox.Refresh();
        }

        public void SetTarget(GameObject target)
        {
            if (target == null)
            {
                _target = null;
                _bbox.gameObject.SetActive(false);
                _bbox.SetTarget(null);
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            _bbox.gameObject.SetActive(true);

            _target = target.GetComponent<GameObjectController>();
            if (_target == null)
            {
                // A target without a controller has no army or town to edit.
                _armySelector.gameObject.SetActive(false);
                _townSelector.gameObject.SetActive(false);
                return;
            }

            _bbox.SetTarget(_target.gameObject);

            var environment = _target.GetComponent<EnvironmentController>();
            // A component passed to SetActive converts to bool through Unity's implicit operator,
            // so the slider is visible exactly when the component exists.
            _scaleSlider.gameObject.SetActive(environment);
            if (environment)
                _scaleSlider.value = environment.transform.localScale.x;

            var ownedObject = _target.GetComponent<OwnedObjectController>();
            bool haveOwner = ownedObject && ownedObject.GetOwner() != null;
            _ownershipDropdown.gameObject.SetActive(haveOwner);
            if (haveOwner)
            {
                // The option index is the owner's sibling index. It lines up with the options only
                // while the owner is a child of _players, whose order OnPlayersChanged copies into
                // the list. Assigning the index may fire OnOwnershipChanged, which turns the index
                // back into that child.
                int ownerIndex = ownedObject.GetOwner().transform.GetSiblingIndex();
                _ownershipDropdown.value = ownerIndex;
            }

            var army = _target.GetComponent<ArmyController>();
            _armySelector.gameObject.SetActive(army);
            if (army)
                _armySelector.UpdateArmy(army);

            var town = _target.GetComponent<EditorTown>();
            _townSelector.gameObject.SetActive(town);
            if (town)
                _townSelector.UpdateTown(town);

            // Setting the slider fires OnRotationChange, which writes the rotation back to the
            // target and, for hex-aligned objects, snaps it to a 60 degree step.
            SetSliderRotation(_target.transform.rotation.eulerAngles.y);

            _bbox.Refresh();
        }

        /// <summary>
        /// Wraps the angle into the range -180 to 180 to fit the slider. For example, 270 becomes
        /// -90.
        /// </summary>
        private void SetSliderRotation(float value)
        {
            for (; value > 180.0f; value -= 360.0f)
            { }
            for (; value < -180.0f; value += 360.0f)
            { }
            _rotationSlider.value = value;
        }

        /// <summary>
        /// Snaps to the nearest multiple of 60 from -180 to 120, with a window of half a step plus
        /// 0.5 degrees. With that window, 30.3 snaps to 0 and 31 snaps to 60. Anything above 150.5
        /// falls through to 180, which is the same heading as -180.
        /// </summary>
        private float AlignRotation(float rotation)
        {
            int numRotations = 6;
            float rotationPerOne = 360.0f / numRotations;
            for (int i = -numRotations / 2; i < numRotations / 2; ++i)
            {
                float deg = i * rotationPerOne;
                if (Mathf.Abs(rotation - deg) < rotationPerOne * 0.5f + 0.5f)
                    return deg;
            }
            return 180.0f;
        }

        public void OnRotationChange()
        {
            if (!_target)
                return;

            float rotation = EditorHelper.NeedHexAlign(_target.gameObject) ? AlignRotation(_rotationSlider.value) : _rotationSlider.value;
            _target.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);

            _target.RefreshProxies();
            _bbox.Refresh();
        }

        public void OnScaleChange()
        {
            if (!_target)
                return;

            float scale = _scaleSlider.value;
            _target.transform.localScale = new Vector3(scale, scale, scale);

            _bbox.Refresh();
        }

        public void OnOwnershipChanged(Dropdown dropdown)
        {
            if (!_target)
                return;

            var objPlayer = _players.GetChild(dropdown.value);
            var player = objPlayer.GetComponent<PlayerController>();

            var owned = _target.GetComponent<OwnedObjectController>();
            if (owned && player)
                owned.SetOwner(player);
        }

        public void OnPlayersChanged()
        {
            // recreate options
            _ownershipDropdown.options.Clear();
            foreach (Transform child in _players)
            {
                _ownershipDropdown.options.Add(new Dropdown.OptionData() { text = child.name });
            }

            // refresh visuals: the selected object's owner is shown again, not changed
            _ownershipDropdown.RefreshShownValue();
            // When there is no target, this call hides the whole inspector.
            SetTarget(_target ? _target.gameObject : null);
        }
    }
}

using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MapEditor
{
    /// <summary>
    /// The editor's screen: the menu, the map-type dropdown and the map-info dialog. Pointer and
    /// key input goes to the active tool; with none, a click selects an object and a drag moves
    /// the camera.
    /// </summary>
    public class GUIController : MonoBehaviour, UIController
    {
        public EditorController _editor;
        public MapInfoController _mapInfo;
        public SelectionVisualizerController _selection;
        public GameObject _menu;
        public Dropdown _mapTypeDropdown;

        private UIEditor _tool;
        private bool _toolDrags;
        private GameObject _moving, _origin, _selected;
        private bool _updatingDropdown;

        private void Awake()
        {
            _mapTypeDropdown.onValueChanged.AddListener((int type) => { if (!_updatingDropdown) _editor.ChangeMapType((MapType)type); });
        }

        public void OnShowMenu()
        {
            _menu.SetActive(true);
        }

        public void OnHideMenu()
        {
            _menu.SetActive(false);
        }

        public void OnShowMapInfo()
        {
            _mapInfo.Show(true);
            OnPlayersChanged();
        }

        public void OnLoadMap()
        {
            OnHideMenu();
            OnShowMapInfo();
        }

        public void UpdateDropdown(MapType type)
        {
            _updatingDropdown = true;
            _mapTypeDropdown.value = (int)type;
            _updatingDropdown = false;
        }

        public void OnPlayersChanged()
        {
            _selection.OnPlayersChanged();
            _mapInfo.UpdatePlayers();
        }

        /// <summary>
        /// Tool buttons pass their tool (a UIEditor), or none to select objects; only the chosen
        /// tool's panel is shown.
        /// </summary>
        public void SetTool(MonoBehaviour tool)
        {
            if (_tool != null)
            {
                _tool.OnCancel(true);
                ((MonoBehaviour)_tool).gameObject.SetActive(false);
            }
            _tool = tool as UIEditor;
            if (tool)
                tool.gameObject.SetActive(true);
            Select(null);
        }

        private void Select(GameObject target)
        {
            _selected = target;
            _selection.SetTarget(target);
        }

        /// <summary>
        /// A world map goes where the main menu lists scenarios, a battle map beside it; the name
        /// is the one typed in the map-info dialog.
        /// </summary>
        private string GetMapFile()
        {
            string folder = Application.dataPath + "/Resources/maps/" + (_editor.GetMapType() == MapType.WORLD ? "world" : "battle");
            Directory.CreateDirectory(folder);
            return folder + "/" + _mapInfo.GetMapName() + ".xml";
        }

        public void OnSave()
        {
            if (_mapInfo.GetMapName().Length == 0)
                return;
            using (XmlWriter writer = XmlWriter.Create(GetMapFile(), new XmlWriterSettings { Indent = true }))
            {
                if (_editor.GetMapType() == MapType.WORLD)
                    _editor.SaveWorldMap(writer, _mapInfo.GetMapName());
                else
                    _editor.SaveBattleMap(writer);
            }
        }

        public void OnLoad()
        {
            if (!File.Exists(GetMapFile()))
                return;
            XmlNode root = XmlHelper.LoadXmlFromFile(GetMapFile());
            _editor.Clear();
            if (root.Name == "worldMap")
                _editor.LoadWorldMap(root);
            else
                _editor.LoadBattleMap(root);
        }

        public void OnClick(PointerEventData eventData)
        {
            OnClickLong(eventData.position);
        }

        public void OnClickLong(Vector3 position)
        {
            if (_tool != null)
                _tool.OnClick(position);
            else
                Select(PickTarget(position));
        }

        /// <summary>
        /// The object whose collider is under the pointer or, with none, what stands on the hex
        /// there: its army, else what is based on it, else its first environment piece.
        /// </summary>
        private GameObject PickTarget(Vector3 position)
        {
            GameObject target = _editor.SelectTarget(position);
            HexagonController hex = target ? null : _editor.GetHexagonObject(position);
            if (!hex)
                return target;
            GameObjectController goc = hex.OccupiedBy ? hex.OccupiedBy : hex.BasedBy;
            if (goc)
                return goc.gameObject;
            return hex.GetEnvironment().childCount > 0 ? hex.GetEnvironment().GetChild(0).gameObject : null;
        }

        /// <summary>
        /// With no tool, a drag that starts on an object moves it to the hex where it ends;
        /// anywhere else it moves the camera.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            _toolDrags = _tool != null && _tool.OnBeginDrag(eventData.position);
            _moving = _tool == null ? PickTarget(eventData.position) : null;
            if (_moving)
            {
                GameObjectController goc = _moving.GetComponent<GameObjectController>();
                HexagonController hex = _moving.GetComponentInParent<HexagonController>();
                _origin = goc && goc.GetField() ? goc.GetField() : hex ? hex.gameObject : null;
                if (!_origin)
                    _moving = null;
            }
            if (!_toolDrags && !_moving)
                CameraController.GetCamera().OnBeginDrag(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_toolDrags)
                _tool.OnDrag(eventData.position);
            else if (_moving)
                _moving.transform.position = _editor.GetWorldPosition(eventData.position);
            else
                CameraController.GetCamera().OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_toolDrags)
                _tool.OnEndDrag(eventData.position);
            else if (_moving)
            {
                _editor.MoveObject(_moving, _origin, _editor.GetWorldPosition(eventData.position));
                Select(_moving);
                _moving = null;
            }
        }

        public void OnKeyPressed(KeyCode key)
        {
            if (_tool != null)
                _tool.OnKeyPressed(key);
            else if (key == KeyCode.Delete && _selected)
            {
                // Delete removes the selected object from its hex and from the map.
                GameObjectController goc = _selected.GetComponent<GameObjectController>();
                if (goc)
                    goc.SetField(null);
                Destroy(_selected);
                Select(null);
            }
        }

        public void OnRotation(float value)
        {
            CameraController.GetCamera().Rotate(value);
        }

        public void OnZoom(float value)
        {
            CameraController.GetCamera().Zoom(value);
        }
    }
}

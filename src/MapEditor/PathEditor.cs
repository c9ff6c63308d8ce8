using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// Edits a map path by its control points: a click adds a point after the current one, a drag
    /// moves the current point and Delete removes it. Only the current path shows its points.
    /// </summary>
    public abstract class PathEditor : MonoBehaviour, UIEditor
    {
        public EditorController _editor;
        protected MapPath _currentPath;
        protected PathControlPoint _currentPoint;

        protected abstract MapPath CreatePath();
        protected abstract bool IsHexagonValid(HexagonController hexagon);
        protected abstract GameObject GetControlPointPrefab();
        /// <summary>
        /// Returns true when the click picked a path instead of adding a point.
        /// </summary>
        protected abstract bool SelectPath(HexagonController hexagon);

        protected void SetCurrentPoint(PathControlPoint point)
        {
            _currentPoint = point;
        }

        protected void SetCurrentPath(MapPath path)
        {
            if (_currentPath)
                _currentPath.gameObject.SetActive(false);
            _currentPath = path;
            if (path)
                path.gameObject.SetActive(true);
            SetCurrentPoint(null);
        }

        public void OnClick(Vector3 position)
        {
            var hexagon = _editor.GetHexagonObject(position);
            if (!hexagon || SelectPath(hexagon) || !IsHexagonValid(hexagon))
                return;
            if (!_currentPath)
                SetCurrentPath(CreatePath());
            var point = Instantiate(GetControlPointPrefab(), _currentPath.transform).GetComponent<PathControlPoint>();
            _currentPath.InsertPoint(point, hexagon, _currentPoint);
            SetCurrentPoint(point);
        }

        public void OnCancel(bool forced)
        {
            SetCurrentPath(null);
        }

        public bool OnBeginDrag(Vector3 position)
        {
            return _currentPoint && _editor.GetHexagonObject(position) == _currentPoint._hexagon;
        }

        public void OnDrag(Vector3 position)
        {
            var hexagon = _editor.GetHexagonObject(position);
            if (hexagon && hexagon != _currentPoint._hexagon && IsHexagonValid(hexagon))
                _currentPath.MovePoint(_currentPoint, hexagon);
        }

        public void OnEndDrag(Vector3 position) { }

        public void OnKeyPressed(KeyCode key)
        {
            if (key == KeyCode.Delete && _currentPoint)
            {
                _currentPath.RemovePoint(_currentPoint);
                SetCurrentPoint(null);
            }
        }
    }
}

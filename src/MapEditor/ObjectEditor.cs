using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// The object palette: a button picks a prefab and its type, and each click on the map places
    /// a copy on the hex clicked.
    /// </summary>
    public class ObjectEditor : MonoBehaviour, UIEditor
    {
        public EditorController _editor;
        private GameObject _prefab;
        private ObjectType _type;

        public void Select(GameObject prefab, ObjectType type)
        {
            _prefab = prefab;
            _type = type;
        }

        public void OnClick(Vector3 position)
        {
            if (_prefab)
                _editor.CreateInstance(_prefab, _type, position, true);
        }

        public void OnCancel(bool forced)
        {
            _prefab = null;
        }

        public bool OnBeginDrag(Vector3 position) { return false; }

        public void OnDrag(Vector3 position) { }

        public void OnEndDrag(Vector3 position) { }

        public void OnKeyPressed(KeyCode key) { }
    }
}

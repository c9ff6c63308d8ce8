using UnityEngine;

namespace MapEditor
{
    public static class EditorHelper
    {
        /// <summary>
        /// Objects keep 60-degree steps of rotation; environment only when it asks for it.
        /// </summary>
        public static bool NeedHexAlign(GameObject o)
        {
            var environment = o.GetComponent<EnvironmentController>();
            return !environment || environment.NeedHexAlignRotation();
        }
    }
}

// Stand-in for the Unity engine: Resources (text assets from the data folder, prefabs from the builders the game
// registered, blank placeholders for missing art), TextAsset, SceneManager and AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> _builders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Type[] Art = { typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(Material), typeof(Mesh), typeof(AudioClip), typeof(AnimationClip), typeof(Font) };

        public static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

        /// Registers the builder of the prefab at a Resources path; it runs once, on the first Load.
        public static void RegisterPrefab(string path, Func<GameObject> build) { _builders[path] = build; _prefabs.Remove(path); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            if ((type == typeof(Object) || type == typeof(GameObject)) && _builders.ContainsKey(path)) return Prefab(path);
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file != null) return Text(file);
            }
            // An untyped load of an art file of the data folder takes the type its extension names.
            if (type == typeof(Object) && FindEntry(path + ".mat", false) != null) type = typeof(Material);
            if (Array.IndexOf(Art, type) >= 0)
            {
                // A missing art asset comes back as a blank instance of the asked type, named
                // after the last path segment, unlike Unity, which gives null for an asset it
                // can't find.
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = path.Substring(path.LastIndexOf('/') + 1);
                return blank;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
        public static Object[] LoadAll(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            List<Object> result = new List<Object>();
            string dir = FindEntry(path, true);
            List<string> files = new List<string>(dir != null ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : new string[0]);
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                bool text = f.EndsWith(".xml") || f.EndsWith(".txt");
                if (text && (type == typeof(Object) || type == typeof(TextAsset))) result.Add(Text(f));
                // Other files of the data folder are art: each a blank asset of the asked type, named after the file.
                else if (!text && Array.IndexOf(Art, type) >= 0) result.Add(Load(path + "/" + Path.GetFileNameWithoutExtension(f), type));
            }
            if (type == typeof(Object) || type == typeof(GameObject))
                foreach (string key in new List<string>(_builders.Keys))
                    if (key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) result.Add(Prefab(key));
            return result.ToArray();
        }

        static GameObject Prefab(string path)
        {
            GameObject prefab;
            if (_prefabs.TryGetValue(path, out prefab) && prefab) return prefab;
            Engine.BuildingAsset++;
            try { prefab = _builders[path](); }
            finally { Engine.BuildingAsset--; }
            prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            return _prefabs[path] = prefab;
        }

        static TextAsset Text(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
        }

        static string FindFile(string path)
        {
            // Only .xml and .txt files count as text assets in this stub, while Unity also loads
            // other extensions such as .json, .bytes and .csv.
            return FindEntry(path + ".xml", false) ?? FindEntry(path + ".txt", false);
        }

        /// Matches each segment of the path case-insensitively, as Unity's Resources does.
        static string FindEntry(string path, bool directory)
        {
            string current = Folder;
            string[] parts = path.Length == 0 ? new string[0] : path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current)) return null;
                bool last = i == parts.Length - 1;
                string match = null;
                foreach (string e in last && !directory ? Directory.GetFiles(current) : Directory.GetDirectories(current))
                    if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { match = e; break; }
                if (match == null) return null;
                current = match;
            }
            return directory == Directory.Exists(current) ? current : null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get { return Engine.SceneName; } }
        public GameObject[] GetRootGameObjects() { return Engine.Roots().ToArray(); }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        /// <summary>
        /// The mode is ignored, so an additive load goes the same way as a single one, unlike
        /// Unity, which keeps the open scenes loaded for Additive.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.LoadSceneAsync(sceneName); }
        public static Scene GetActiveScene() { return new Scene(); }
    }
}

using System.IO;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: prefabs and objects, sprites, folders, bit flags and strings.
/// </summary>
public static class UnityHelper
{
    /// <summary>
    /// Instantiates the prefab at a Resources path under the parent; null when there is no such prefab.
    /// </summary>
    public static GameObject CreatePrefab(string path, Transform parent = null, string name = null)
    {
        return CreatePrefab(Resources.Load<GameObject>(path), parent, name);
    }

    public static GameObject CreatePrefab(string path, Transform parent, Vector3 position)
    {
        GameObject obj = CreatePrefab(path, parent);
        if (obj) obj.transform.position = position;
        return obj;
    }

    /// <summary>
    /// The copy is named as given, or after the prefab (without "(Clone)").
    /// </summary>
    public static GameObject CreatePrefab(GameObject prefab, Transform parent, string name = null)
    {
        if (!prefab) return null;
        GameObject obj = Object.Instantiate(prefab, parent, false);
        obj.name = name ?? prefab.name;
        return obj;
    }

    /// <summary>
    /// An empty object under the parent, left at the world origin.
    /// </summary>
    public static GameObject CreateObject(Transform parent, string name)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent, true);
        return obj;
    }

    public static T CreateObject<T>(Transform parent, string name) where T : Component
    {
        return CreateObject(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// The children are detached at once (Destroy waits for the end of the frame), so the parent can
    /// be filled again in the same frame.
    /// </summary>
    public static void DestroyChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(false);
            child.SetParent(null);
            Object.Destroy(child.gameObject);
        }
    }

    public static Sprite LoadSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public static void PrepareFolder(string path)
    {
        Directory.CreateDirectory(path);
    }

    public static void ClearTrailRenderer(TrailRenderer trail)
    {
        trail.Clear();
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T tmp = a;
        a = b;
        b = tmp;
    }

    // Flags are masks: a single bit each, e.g. (byte)Mathf.Pow(2, i).
    public static bool HasFlag(int value, byte flag)
    {
        return (value & flag) != 0;
    }

    public static void SetFlag(ref int value, byte flag)
    {
        value |= flag;
    }

    public static void ClearFlag(ref int value, byte flag)
    {
        value &= ~flag;
    }

    public static string MakeUpperFirstChar(string text)
    {
        return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
    }

    public static string MakeLowerFirstChar(string text)
    {
        return string.IsNullOrEmpty(text) ? text : char.ToLower(text[0]) + text.Substring(1);
    }

    static readonly int[] _romanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    static readonly string[] _romanDigits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

    /// <summary>
    /// 1 gives "I", 14 gives "XIV"; 0 gives "".
    /// </summary>
    public static string ToRoman(int number)
    {
        string result = "";
        for (int i = 0; i < _romanValues.Length; i++)
            for (; number >= _romanValues[i]; number -= _romanValues[i])
                result += _romanDigits[i];
        return result;
    }
}

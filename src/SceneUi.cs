/*
 * Creates Unity UI objects for scene builders. Node makes a GameObject with a RectTransform,
 * optionally parented and given extra components, and the other builders work on top of it. Add
 * attaches one component, Label and Localized add a Text, and Button adds a Button with an Image,
 * an optional click listener and a localized child label. Stretch anchors a rect to its parent's
 * corners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The few calls the scene and prefab builders lay their UI objects out with.
/// </summary>
public static class SceneUi
{
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the new object's local layout values instead of adjusting them to
        // hold its world position; a null parent leaves it at the scene root.
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A Text kept in the current language by a LocalizedText with the given key.
    /// </summary>
    public static Text Localized(string name, Transform parent, string key)
    {
        var label = Label(name, parent);
        label.gameObject.AddComponent<LocalizedText>()._key = key;
        return label;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick, string key = null)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        if (key != null)
            Localized("Text", button.transform, key);
        return button;
    }

    public static RectTransform Stretch(GameObject go)
    {
        // The cast relies on the object having a RectTransform, which Node always gives; an object
        // without one throws here.
        var rect = (RectTransform)go.transform;
        // Only the anchors change; sizeDelta and anchoredPosition stay as they were, so the rect
        // matches the parent exactly only when those are zero.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        return rect;
    }
}

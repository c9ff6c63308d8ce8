/*
 * A text window that describes a place, with its title, text, image and an optional callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaceWindow : TextWindow {
    public Image _image;

    public PlaceWindow() {
    }

    public static PlaceWindow Create(PlaceInfo info, Callback callback = null) {
        var modal = CreateModal<PlaceWindow>("placeWindowPrefab");
        modal._mainText.text = info.GetTitle();
        modal._text.text = info.GetInfo();
        modal._image.sprite = info._sprite;
        modal._callbacks.Add(callback);
        return modal;
    }
}

/*
 * One entry in a resource cost list. Create instantiates the resource prefab under a parent, sets
 * its icon from "gui/resources/<name>_small" and its amount text, and stores the name and amount.
 * InsufficienceResource later uses these to flash an effect when the amount cannot be paid.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelItemResource : MonoBehaviour
{
    public Text _text;
    public Image _image;

    string _name;
    int _value;

    public static void Create(Transform parent, string name, int value, string color)
    {
        GameObject gameObject = UnityHelper.CreatePrefab("gui/resourcePrefab", parent, null);
        PanelItemResource resource = gameObject.GetComponent<PanelItemResource>();

        resource.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        resource._image.sprite = Resources.Load("gui/resources/" + name + "_small", typeof(Sprite)) as Sprite;
        resource._text.text = value.ToString();

        // A null color keeps the prefab's text color; otherwise an HTML color string such as
        // "#FF0000" is parsed.
        if (color != null) {
            Color c;
            ColorUtility.TryParseHtmlString(color, out c);
            resource._text.color = c;
        }

        resource._name = name;
        resource._value = value;
    }

    public void InsufficienceResource(string name, int value)
    {
        // Plays only for the same resource when this amount exceeds the given one. A cost of 100
        // gold with 80 given triggers it; 80 given for a cost of 80 does not.
        if (_name == name && _value > value)
            FX.IntervalEffect.Create<FX.InsufficientResourcesEffect>(gameObject);
    }
}

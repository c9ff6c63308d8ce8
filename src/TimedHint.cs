using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small label that shows a text for _interval seconds and then hides itself.
/// </summary>
public class TimedHint : MonoBehaviour
{
    public Text _text;
    public float _interval = 1.5f;
    private float _hideTime;

    public void SetText(string text)
    {
        _text.text = text;
        _hideTime = Time.time + _interval;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (Time.time >= _hideTime)
            gameObject.SetActive(false);
    }
}

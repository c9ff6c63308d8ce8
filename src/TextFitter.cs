/*
 * Grows a background rectangle to fit its text. Start records the background's original size, and
 * each refresh adds the text's preferred size on the chosen axes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFitter : MonoBehaviour
{
    public RectTransform _background;

    public Text _text;

    public bool _horizontal;

    public bool _vertical;

    private Vector2 originSize;

    public void Start()
    {
        originSize = _background.sizeDelta;
        Refresh();
    }

    public void ChangeText(string text)
    {
        _text.text = text;
        Refresh();
    }

    private void Refresh()
    {
        ContentSizeFitter contentSizeFitter = _text.gameObject.AddComponent<ContentSizeFitter>();
        if (_horizontal)
        {
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
        if (_vertical)
        {
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
        // A background width of 100, a preferred text width of 80 and an x scale of 0.5 with
        // _horizontal set give a background width of 140. An axis that is not chosen keeps its
        // original size.
        _background.sizeDelta = originSize + new Vector2(_horizontal ? _text.preferredWidth * _text.rectTransform.localScale.x : 0f, _vertical ? _text.preferredHeight * _text.rectTransform.localScale.y : 0f);
    }
}

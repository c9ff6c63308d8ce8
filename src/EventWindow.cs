/*
 * TextWindow is a callback modal with a body text and a continue button; pressing continue closes
 * it, which runs its callbacks. EventWindow fills in the title and body, stores the breakable flag
 * and, if asked, adds a blur effect to the camera when it opens.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextWindow : CallbackWindow
{
    public Text _text;

    public void OnContinue()
    {
        Close();
    }
}


public class EventWindow : TextWindow
{
    public static EventWindow Create(string eventName, string eventText, bool breakable = false, Callback callback = null, bool enableBlurEffect = false)
    {
        EventWindow modal = UnityHelper.CreatePrefab("gui/modals/eventWindowPrefab").GetComponent<EventWindow>();
        modal._mainText.text = eventName;
        modal._text.text = eventText;
        modal._breakable = breakable;
        modal._enableBlurEffect = enableBlurEffect;
        modal._callbacks.Add(callback);

        return modal;
    }


    public override void Open()
    {
        base.Open();
        if (_enableBlurEffect)
        {
            _blurEffect = CameraController.GetCamera().AddEffect<PostFX.BlurEffect>();
        }
    }


    private bool _enableBlurEffect;
}

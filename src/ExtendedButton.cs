using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that can be restricted: a click then does nothing but show a hint with the reason.
/// </summary>
public class ExtendedButton : Button
{
    public enum Restriction { None, DemoVersion, Tutorial }

    private Restriction _restriction;

    public void SetRestriction(Restriction restriction)
    {
        _restriction = restriction;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (_restriction == Restriction.None)
        {
            base.OnPointerClick(eventData);
            return;
        }
        Vector2 position = Modal.HintableItem.GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
        string key = _restriction == Restriction.DemoVersion ? "$GUI_RESTRICTION_DEMO" : "$GUI_RESTRICTION_TUTORIAL";
        Modals.Open(Modal.SimpleHint.Create(Localization.Get(key), position, 1f));
    }
}

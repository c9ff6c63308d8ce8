/*
 * ClickHandler tells a short press from a long one, for the primary pointer only; pointers with a
 * positive id are ignored. A press records the time. Releasing within 0.3 seconds without dragging
 * counts as a click. Holding longer fires the long click, either from Update while the pointer is
 * still down or on release, and then clears the press so it fires only once. Leaving the element
 * cancels the press. LongClickButton maps these to closing or expanding its parent unit hint,
 * while LongClickElement raises a UnityEvent on long clicks only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ClickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.pointerId > 0)
            return;

        _pointerPressedTime = Time.time;
        _isPointerValid = true;
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId > 0)
            return;

        if (!_isPointerValid)
            return;

        // This branch is reached only when the release arrives before Update has noticed that the
        // time has run out.
        if (Time.time > _pointerPressedTime + 0.3f)
        {
            OnClickLong(eventData.position);
        }
        else if (eventData.pointerId <= 0 && !eventData.dragging)
        {
            OnClick(eventData);
        }

        _isPointerValid = false;
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerValid = false;
    }


    public void Update()
    {
        if (_isPointerValid && Time.time > _pointerPressedTime + 0.3f)
        {
            OnClickLong(Input.mousePosition);
            _isPointerValid = false;
        }
    }


    protected virtual void OnClick(PointerEventData eventData) {}
    protected virtual void OnClickLong(Vector3 position) {}


    private float _pointerPressedTime;

    private bool _isPointerValid;
}


public class LongClickButton : ClickHandler
{
    private void Awake()
    {
        _hintModal = GetComponentInParent<UnitHintModal>();
    }

    protected override void OnClick(PointerEventData eventData)
    {
        _hintModal.Close();
    }

    protected override void OnClickLong(Vector3 position)
    {
        _hintModal.ShowUnitStats();
    }

    private UnitHintModal _hintModal;
}


[Serializable]
public class ClickEvent : UnityEvent<string, GameObject>
{
}


public class LongClickElement : ClickHandler
{
    public ClickEvent OnLongClick;

    private void Awake()
    {
    }

    protected override void OnClick(PointerEventData eventData)
    {
    }

    protected override void OnClickLong(Vector3 position)
    {
        OnLongClick.Invoke(string.Empty, gameObject);
    }
}

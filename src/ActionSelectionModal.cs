/*
 * Builds a floating, non-blocking menu of action icons that follows a world object. The caller
 * creates the modal with a target transform and then calls AddItem once per action. Each call
 * spawns an ActionSelectionItem under _items and appends its callback, so an item's sibling index
 * and its callback's list index line up. Clicking an item reports its sibling index back to the
 * modal, which runs the matching callback and closes. The main button runs the first callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ActionSelectionItem : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    private ActionSelectionModal _modal;

    public static ActionSelectionItem Create(ActionSelectionModal modal, Transform parent, string iconName)
    {
        var item = UnityHelper.CreatePrefab("gui/modals/actionSelectionItem", parent).GetComponent<ActionSelectionItem>();
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item._image.sprite = UnityHelper.LoadSprite("icons/other/" + iconName);
        item._modal = modal;
        return item;
    }

    public void OnClick()
    {
        // The sibling index doubles as the callback index; this holds as long as every child of
        // _items was added through AddItem, in order.
        _modal.OnClick(transform.GetSiblingIndex());
    }
}


public class ActionSelectionModal : ModalWindow
{
    public enum ActionType
    {
        WALK,
        ATTACK,
        LOOK,
        SELECT_ARMY,
        SELECT_TOWN
    }

    [SerializeField]
    private Transform _items;

    private Transform _target;

    private List<UnityAction> _callbacks = new List<UnityAction>();


    public static ActionSelectionModal Create(Transform target)
    {
        var modal = ModalWindow.CreateModal<ActionSelectionModal>("actionSelectionModal");
        modal._target = target;
        return modal;
    }


    private string GetIconName(ActionType type)
    {
        switch (type)
        {
        case ActionType.WALK: return "move_walking";
        case ActionType.ATTACK: return "icon_attack";
        case ActionType.LOOK: return "icon_look";
        case ActionType.SELECT_ARMY: return "icon_army";
        case ActionType.SELECT_TOWN: return "icon_town";
        }

        return string.Empty;
    }


    public void AddItem(ActionType type, UnityAction callback)
    {
        ActionSelectionItem.Create(this, _items, GetIconName(type));
        _callbacks.Add(callback);
    }

    public void OnClick(int index)
    {
        // An index past the end of the callback list runs nothing, but the modal still closes.
        if (index < _callbacks.Count)
            _callbacks[index]();
        Close();
    }

    public void OnClickMain()
    {
        if (_callbacks.Count > 0)
            _callbacks[0]();
        Close();
    }


    protected override void Update()
    {
        base.Update();
        // The modal is repositioned every frame over a point half a unit above the target, so it
        // keeps following the target as the target or the camera moves.
        transform.localPosition = Modals.GetAnchoredPosition(_target.position + new Vector3(0.0f, 0.5f, 0.0f), new Vector2(0.5f, 0.5f));
    }

    public override bool IsBlocking() { return false; }
}

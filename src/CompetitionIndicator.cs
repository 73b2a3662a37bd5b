/*
 * Text counter for a competition that also holds a collect point and a badged button, both found
 * by child name in Awake. OnRequirePlayerAttention replaces the button's chest icon and sets or
 * clears its "!" badge. SetAmount shows a value directly, without animation.
 */
using UnityEngine;
using System;

public class CompetitionIndicator : TextIndicator
{
    private Transform _collectPoint;
    private BadgedButton _button;

    public Transform collectPoint
    {
        get { return _collectPoint; }
    }

    public BadgedButton button
    {
        get { return _button; }
    }

    protected override void Awake()
    {
        base.Awake();
        _collectPoint = transform.Find("CollectPoint");
        _button = transform.Find("BadgedButton").GetComponent<BadgedButton>();
    }

    public void OnRequirePlayerAttention(bool require, Type chestType)
    {
        if (!gameObject.activeSelf)
            return;

        Transform chestIcon = _button.transform.Find("ChestIcon");
        // The earlier icon is handed to ObjectPool.Dispose before any new one is set.
        if (chestIcon.childCount > 0)
        {
            ObjectPool.Dispose(chestIcon.GetChild(0).gameObject);
        }

        if (require)
        {
            TreasureChest.SetImage(chestType, _button.transform.Find("ChestIcon"));
        }

        _button.badge = require ? "!" : null;
    }

    public void SetAmount(int amount)
    {
        Reset();
        SetValue(amount);
    }
}

/*
 * Text indicator for a currency amount; it finds a CollectPoint transform and a Button child by
 * name in Awake and exposes them for others to use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CurrencyIndicator : TextIndicator
{
    private Transform _collectPoint;
    private Button _button;

    protected override void Awake()
    {
        base.Awake();
        _collectPoint = transform.Find("CollectPoint");
        _button = transform.Find("Button").GetComponent<Button>();
    }

    public void SetAmount(int amount)
    {
        // Forwards to the base SetValue.
        SetValue(amount);
    }

    public void SetClickListener(UnityAction action)
    {
        Utils.SetListener(_button.onClick, action);
    }

    public Transform collectPoint
    {
        get
        {
            return _collectPoint;
        }
    }
}

/*
 * Shown for an order slot that is waiting for its next order. It displays a countdown and a rush
 * button whose price depends on the time still left. ApplyObject stores the slot, sets the rush
 * price once from the seconds remaining and refreshes the counter. LazyUpdate keeps the countdown
 * current from the slot, and rushing hands the slot to the orders board.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NoOrderInfoPanel : View
{
    private Text _counterText;
    private RushButton _rushButton;

    private OrdersBoardPanel _parent;

    private OrderSlot _orderSlot;

    private int _secondsToNextOrder;

    private Text _standByLabel;

    private void Awake()
    {
        _counterText = transform.Find("CounterText").GetComponent<Text>();
        _rushButton = transform.Find("RushButton").GetComponent<RushButton>();
        _rushButton.onRush = (ProductCount price) =>
        {
            GameController.ordersBoard.RushSlot(_orderSlot);
        };
        _standByLabel = transform.Find("Label").GetComponent<Text>();

        _standByLabel.text = Utils.GetLocalized("Panel.OrdersBoard.StandBy");
    }

    private void Start()
    {
        _parent = transform.parent.GetComponentInParent<OrdersBoardPanel>();
    }

    protected override void ApplyObject(object obj)
    {
        _orderSlot = obj as OrderSlot;
        // The price is computed once per apply, so it does not fall as the countdown runs. For
        // example, 250 seconds left gives half of the maximum rush price.
        int rushPrice = GetRushPrice(Convert.ToInt32(_orderSlot.timeToNextOrder.TotalSeconds));
        _rushButton.rushPriceAmount = rushPrice;
        LazyUpdate();
    }

    protected override void LazyUpdate()
    {
        if(_orderSlot != null)
        {
            _counterText.text = Utils.MinutesAndSeconds(_orderSlot.timeToNextOrder);
        }
    }

    /// <summary>
    /// Tiers by seconds left: under 120 gives 25% of ORDER_MAX_RUSH_PRICE, under 300 gives 50%,
    /// under 540 gives 75%, and anything longer gives the full amount.
    /// </summary>
    int GetRushPrice(int seconds){
        if(seconds < 120){
            return Mathf.RoundToInt(Params.GetGeneralGameParam<int>("ORDER_MAX_RUSH_PRICE") * 0.25f);
        }
        if(seconds < 300){
            return Mathf.RoundToInt(Params.GetGeneralGameParam<int>("ORDER_MAX_RUSH_PRICE") * 0.5f);
        }
        if(seconds < 540){
            return Mathf.RoundToInt(Params.GetGeneralGameParam<int>("ORDER_MAX_RUSH_PRICE") * 0.75f);
        }
        if(seconds < Params.GetGeneralGameParam<int>("ORDER_WAIT_TIME")){
            return Mathf.RoundToInt(Params.GetGeneralGameParam<int>("ORDER_MAX_RUSH_PRICE") * 1f);
        }

        return Params.GetGeneralGameParam<int>("ORDER_MAX_RUSH_PRICE");
    }
}

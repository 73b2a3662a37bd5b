/*
 * Panel for an orders board: one view per order slot, plus an info area for the selected slot.
 * ApplyObject fills the views, keeps or picks a selection, and subscribes to board updates so the
 * panel is rebuilt whenever the board changes. AnimateOrderDelivery plays a completion animation
 * and, after a delay, starts delivery on the board and dismisses the panel; dismissing early runs
 * the pending delivery at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OrdersBoardPanel : Panel
{
    public OrderInfoPanel _orderInfoPanel;
    public NoOrderInfoPanel _emptyInfoPanel;
    public Transform[] _orderViews;
    private OrderSlot _selectedSlot;
	
    private OrdersBoard _ordersBoard;
    private bool _deliveryStarted;
    private Action _pendingDeliveryAction;
    
    protected override void Awake()
    {
        base.Awake();

        // Both info panels are searched including inactive children, since only one of them is
        // active at a time.
        var wrapper = transform.Find("Wrapper/Info");
        _orderInfoPanel = wrapper.GetComponentInChildren<OrderInfoPanel>(true);

        _emptyInfoPanel = wrapper.GetComponentInChildren<NoOrderInfoPanel>(true);


        var orderWrapper = transform.Find("Wrapper/OrdersPanel");
        // Views are indexed by child order, matching the OrderSlot.index used in ApplyObject and
        // AnimateOrderDelivery.
        _orderViews = new Transform[orderWrapper.childCount];
        for (var i = 0; i < _orderViews.Length; i++)
        {
            _orderViews[i] = orderWrapper.GetChild(i);
        }

        SetTitle(Utils.GetLocalized("Panel.OrdersBoard.Title"));
    }

    protected override void ApplyObject(object obj)
    {
        _ordersBoard = obj as OrdersBoard;

        var orderSlots = _ordersBoard.GetOrderSlots();
        foreach (var orderSlot in orderSlots)
        {
            FillOrderView(_orderViews[orderSlot.index], orderSlot);
        }

        // An existing selection is kept across rebuilds; otherwise the first slot with an order
        // ready to deliver is chosen, or null if there is none.
        if (_selectedSlot == null)
        {
            _selectedSlot = orderSlots.Find(slot => (slot.order != null) && slot.order.readyToDeliver);
        }
        OnOrderSlotSelected(_selectedSlot);

        // Removing before adding keeps exactly one Recreate handler when ApplyObject runs again on
        // a rebuild.
        _ordersBoard.onBoardUpdated -= Recreate;
        _ordersBoard.onBoardUpdated += Recreate;
    }

    public void AnimateOrderDelivery()
    {
        // The selected slot and its order are dereferenced without checks, so a ready order must
        // be selected, as isReadyOrderSelected reports.
        var slot = _selectedSlot;
        if (slot.order.readyToDeliver)
        {
            _deliveryStarted = true;

            var order = _orderViews[slot.index];
            // Moving the view last draws it above its siblings while the OrderComplete animation
            // plays.
            order.SetAsLastSibling();
            order.GetComponentInChildren<Animator>().Play("OrderComplete");

            // Delivery starts after a 1.7 delay; the returned action is kept so OnDismiss can
            // cancel it and run it early.
            _pendingDeliveryAction = Invoke(() => StartDeliveryAfterAnimation(slot), 1.7f);

            SoundManager.instance.Play("startDelivery");
			
            _selectedSlot = null;
        }
    }

    private void StartDeliveryAfterAnimation(OrderSlot slot)
    {
        _deliveryStarted = false;
        _ordersBoard.StartDelivery(slot);

        Dismiss();
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();

        // If the panel closes mid-animation, the timer is cancelled and the delivery runs now;
        // that call clears _deliveryStarted before its own Dismiss, so it does not run twice.
        if (_deliveryStarted)
        {
            CancelInvoke(_pendingDeliveryAction);
            _pendingDeliveryAction();
        }

        _ordersBoard.onBoardUpdated -= Recreate;
    }
	
    private void OnOrderSlotSelected(OrderSlot orderSlot)
    {
        _selectedSlot = orderSlot;	
        // No slot hides both info panels, an empty slot shows the no-order panel, and a slot with
        // an order shows the order panel.
        if (orderSlot == null)
        {
            _emptyInfoPanel.gameObject.SetActive (false);
            _orderInfoPanel.gameObject.SetActive (false);
        }
        else if (orderSlot.order == null)
        {
            _emptyInfoPanel.gameObject.SetActive (true);
            _orderInfoPanel.gameObject.SetActive (false);
            _emptyInfoPanel.Recreate(orderSlot);
        }
        else
        {
            _orderInfoPanel.gameObject.SetActive(true);
            _emptyInfoPanel.gameObject.SetActive(false);
            _orderInfoPanel.Recreate(orderSlot);
        }
    }

    protected void FillOrderView(Transform cell, OrderSlot orderSlot)
    {
        var listItem = cell.GetComponent<ListItem>();

        var order = orderSlot.order;
        // Cells with neither an order nor a waiting state are hidden; waiting cells are shown
        // unchecked, without coins, experience or stamp.
        if ((order == null) && !orderSlot.waiting)
        {
            listItem.gameObject.SetActive(false);
            return;
        }

        listItem.gameObject.SetActive(true);

        var stateView = listItem.GetCachedComponent<Image>("Order");
        var animator = stateView.GetComponent<Animator>();
        
        animator.Play ("OrderRestoreState");
        
        var toggleButton = cell.GetComponent<CheckableButton>();
        Utils.SetListener(toggleButton.onClick, () => OnOrderSlotSelected(orderSlot));

        var coinsView = listItem.GetCachedComponent<Image>("Order/Coins");
        var experienceView = listItem.GetCachedComponent<Image>("Order/Experience");
        var doneStampView = listItem.GetCachedComponent<Image>("Order/Checked");

        var personVisible = order != null;
        coinsView.gameObject.SetActive(personVisible);
        experienceView.gameObject.SetActive(personVisible);
        doneStampView.gameObject.SetActive(personVisible);

        if (!personVisible)
        {
            toggleButton.isChecked = false;
            return;
        }

        toggleButton.isChecked = true;
        SetRewardValueWithBonus<Coins>(
            listItem.GetCachedComponent<CheckableText>("Order/Coins/Text"), orderSlot);
        SetRewardValueWithBonus<Experience>(
            listItem.GetCachedComponent<CheckableText>("Order/Experience/Text"), orderSlot);
        doneStampView.gameObject.SetActive(order.readyToDeliver);
    }
    
    public static void SetRewardValueWithBonus<BonusT>(
        CheckableText textView, OrderSlot orderSlot)
    {
        // The shown value is the order's base reward plus the bonus, e.g. 40 coins with a bonus of
        // 10 shows 50 and marks the text checked.
        var value = orderSlot.order.reward.Count<BonusT>();
        var bonus = GameController.bonuses.GetBonusTypeCount<BonusT>(orderSlot.feature, orderSlot.order);

        textView.text = (value + bonus).ToString();
        textView.isChecked = bonus > 0;
    }

    
    public bool isReadyOrderSelected 
    {
        get { return _selectedSlot != null && _selectedSlot.order != null && _selectedSlot.order.readyToDeliver; }
    }

    public bool deliveryStarted
    {
        get
        {
            return _deliveryStarted;
        }
    }
}

/*
 * Shows one order slot that holds an order: its title, its coin and experience rewards with
 * bonuses added, and the required products, each with a check mark when storage holds enough. It
 * also shows a truck or a tractor delivery button plus a remove button. Awake caches the child
 * views and the parent board panel, Start wires the buttons, and ApplyObject refreshes everything
 * from the slot. Delivery passes the order's ingredients to IngredientsManager. On success it
 * disables both delivery buttons and asks the parent panel to animate the delivery.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrderInfoPanel : View
{
    private Text _orderTitle;
    private GameObject _orderRewardPanel;
    private CheckableText _orderRewardCoins;
    private CheckableText _orderRewardExperience;
    private Transform _orderProductsList;
    private GameObject _orderButtonsPanel;

    public ButtonTransitionAnimator _buttonDeliverTruck;
    public ButtonTransitionAnimator _buttonDeliverTractor;
    public Button _orderButtonRemove;

    private OrdersBoardPanel _parent;

    private OrderSlot _orderSlot;

    private void Awake()
    {
        _orderTitle = transform.Find("Title").GetComponent<Text>();
        _orderRewardPanel = transform.Find("Reward").gameObject;
        _orderRewardCoins = _orderRewardPanel.transform.Find("CoinsText").GetComponent<CheckableText>();
        _orderRewardExperience = _orderRewardPanel.transform.Find("ExperienceText").GetComponent<CheckableText>();
        _orderProductsList = transform.Find("Products");
        _orderButtonsPanel = transform.Find("Buttons").gameObject;
        _buttonDeliverTruck = _orderButtonsPanel.transform.Find("DeliverTruck").GetComponent<ButtonTransitionAnimator>();
        _buttonDeliverTractor = _orderButtonsPanel.transform.Find("DeliverTractor").GetComponent<ButtonTransitionAnimator>();
        _orderButtonRemove = _orderButtonsPanel.transform.Find("Remove").GetComponent<Button>();

        // The parent board panel supplies the deliveryStarted flag and the delivery animation used
        // below.
        _parent = GetComponentInParent<OrdersBoardPanel>();
    }

    private void Start()
    {
        // The lambda reads _orderSlot at click time, so removal targets whichever slot was applied
        // last.
        Utils.SetListener(_orderButtonRemove.onClick, () => { GameController.ordersBoard.RemoveOrder(_orderSlot); });
        Utils.SetListener(_buttonDeliverTruck.button.onClick, OnOrderDeliveryClick);
        Utils.SetListener(_buttonDeliverTractor.button.onClick, OnOrderDeliveryClick);
    }

    private void AddOrderProductItemTo(Product product, int index, int orderProductsQuantity)
    {
        // Product rows are prebuilt children of the Products list, so index must be a valid child
        // index.
        Transform productField = _orderProductsList.GetChild(index);
        int currentStorageLevel = Storage.GetCount(product.GetType());

        UIController.DisplaySprite(product.GetType(), productField.GetComponent<Image>());
        productField.Find("Quantity").GetComponent<Text>().text = product.FormatCount(orderProductsQuantity);
        // The check mark shows when the storage count is at least the quantity asked. For example,
        // 3 in storage against a quantity of 3 shows it, and 2 hides it.
        productField.Find("Checked").GetComponent<Image>().gameObject.SetActive(currentStorageLevel >= orderProductsQuantity);
        productField.gameObject.SetActive(true);

        // The tooltip handler is replaced on each apply and captures this row's current product.
        productField.GetComponent<ListItem>().onTooltip = (o) =>
        {
            Tooltip.Show(o.tooltipAnchor, product.GetName(), product.GetDescription(), null);
        };
    }

    protected override void ApplyObject(object obj)
    {
        _orderSlot = (obj as OrderSlot);

        // A slot without an order leaves every view as it was last set.
        if (_orderSlot.order != null)
        {
            Order order = _orderSlot.order;
            int index = 0;

            _orderTitle.text = order.title;
            SetRewardValueWithBonus<Coins>(_orderRewardCoins, _orderSlot);
            SetRewardValueWithBonus<Experience>(_orderRewardExperience, _orderSlot);

            foreach (var productCount in order.products)
            {
                AddOrderProductItemTo(productCount.product, index++, order.quantityForEveryProduct);
            }
            // Hides rows left over from a longer earlier order, so the list needs at least
            // TRUCK_ORDER_ITEMS_MAX children.
            for (int i = index; i < OrdersGenerator.TRUCK_ORDER_ITEMS_MAX; i++)
            {
                _orderProductsList.GetChild(i).gameObject.SetActive(false);
            }

            OrdersBoard board = GameController.ordersBoard;
            
            {
                // The slot's feature decides which delivery button is visible, and only that
                // button's state is recomputed.
                bool isTruckBoard = _orderSlot.isTruckSlot;
                _buttonDeliverTruck.gameObject.SetActive(isTruckBoard);
                _buttonDeliverTractor.gameObject.SetActive(!isTruckBoard);

                if (isTruckBoard)
                {
                    // Delivery is allowed only when the panel has no delivery running, the order
                    // is ready and the truck is not already delivering. The pulse follows whether
                    // the button can be pressed.
                    _buttonDeliverTruck.button.interactable = !_parent.deliveryStarted && order.readyToDeliver && !board.deliveryTruck.isInDelivery;
                    _buttonDeliverTruck.SetPulseEnabled(_buttonDeliverTruck.button.interactable);
                }
                else
                {
                    _buttonDeliverTractor.button.interactable = !_parent.deliveryStarted && order.readyToDeliver && !board.tractor.cargo.hasCargo;
                    _buttonDeliverTractor.SetPulseEnabled(_buttonDeliverTractor.button.interactable);
                }

                // Removing an order becomes possible only once the farm level is above the board's
                // minimum level.
                _orderButtonRemove.interactable = GameController.farmLevel > GameController.ordersBoard.GetFarmMinLevel();
            }
        }
    }

    void OnOrderDeliveryClick()
    {
        List<Ingredient> toBeUsed = _orderSlot.order.asIngredients;

        IngredientsManager.TryToUseIngredients(_parent, toBeUsed, () =>
        {
            // Both buttons are disabled because either may be the visible one. This blocks a
            // second delivery click before the panel refreshes.
            _buttonDeliverTruck.button.interactable = false;
            _buttonDeliverTractor.button.interactable = false;
            _buttonDeliverTruck.SetPulseEnabled(false);
            _buttonDeliverTractor.SetPulseEnabled(false);
            _parent.AnimateOrderDelivery();
        });
    }

    /// <summary>
    /// Shows the base reward plus the bonus add-on and checks the text when a bonus applies. For
    /// example, 40 coins with a bonus of 10 shows 50, checked.
    /// </summary>
    public static void SetRewardValueWithBonus<BonusT>(CheckableText textView, OrderSlot orderSlot)
    {
        int count = orderSlot.order.reward.Count<BonusT>();
        int addOn = GameController.bonuses.GetBonusTypeCount<BonusT>(orderSlot.feature, orderSlot.order);

        textView.text = (count + addOn).ToString();
        textView.isChecked = addOn > 0;
    }
}

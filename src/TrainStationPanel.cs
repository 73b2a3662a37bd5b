/*
 * Panel for the train waiting at the station, where the player loads its wagons. Each wagon button
 * selects an order, and the selected order is shown with its item, count, and coin and experience
 * reward. The order's button uses the required ingredients to fill that wagon. The cargo button
 * either completes the whole cargo or, when nothing was loaded, asks to send the train off empty.
 * A lazy update keeps the countdown text current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TrainStationPanel : Panel
{
    private Train _train;

    private GameObject _ordersPanel;

    private GameObject _timeLeftPanel;
    private GameObject _orderInfoPanel;
    private GameObject _cargoPanel;

    private Button _infoButton;

    private Text _timeLeftLabel;
    private Text _timeLeftText;

    private Image _orderItemImage;
    private Text _orderItemCount;
    private Text _orderItemName;

    private CheckableButton _orderItemButton;
    private Text _orderItemRewardCoins;
    private Text _orderItemRewardExperience;
    private Transform _orderBox;

    private Text _cargoLabel;
    private Text _cargoCoins;
    private Text _cargoExp;
    private TreasureChestImage _chestImage;

    private CheckableButton _completeCargoButton;

    private Button[] _wagons;
    private TransformInterpolator[] _selectors;

    private int _selectedOrderIndex = -1;

    protected override void Awake()
    {
        base.Awake();

        _timeLeftPanel = transform.Find("Wrapper/Panel/TrainLeavesPanel").gameObject;
        _orderInfoPanel = transform.Find("Wrapper/Panel/OrderInfoPanel").gameObject;
        _cargoPanel = transform.Find("Wrapper/Panel/CargoInfoPanel").gameObject;
        _ordersPanel = transform.Find("Wrapper/OrdersPanel").gameObject;
        _cargoLabel = transform.Find("Wrapper/Panel/Label").GetComponent<Text>();

        _infoButton = transform.Find("Wrapper/InfoButton").GetComponent<Button>();

        _timeLeftLabel = _timeLeftPanel.transform.Find("Label").GetComponent<Text>();
        _timeLeftText = _timeLeftPanel.transform.Find("TimeLeft").GetComponent<Text>();

        _orderItemImage = _orderInfoPanel.transform.Find("ItemInfoPanel/Image").GetComponent<Image>();
        _orderItemCount = _orderInfoPanel.transform.Find("ItemInfoPanel/Text").GetComponent<Text>();
        _orderItemName = _orderInfoPanel.transform.Find("ItemInfoPanel/Name").GetComponent<Text>();

        _orderItemButton = _orderInfoPanel.transform.Find("RewardInfoPanel/Button").GetComponent<CheckableButton>();
        _orderItemRewardCoins = _orderInfoPanel.transform.Find("RewardInfoPanel/Panel/CoinsCount").GetComponent<Text>();
        _orderItemRewardExperience = _orderInfoPanel.transform.Find("RewardInfoPanel/Panel/ExpCount").GetComponent<Text>();
        _orderBox = _orderInfoPanel.transform.Find("RewardInfoPanel/Box");


        _cargoCoins = _cargoPanel.transform.Find("Panel/CoinsCount").GetComponent<Text>();
        _cargoExp = _cargoPanel.transform.Find("Panel/ExpCount").GetComponent<Text>();

        _completeCargoButton = _cargoPanel.transform.Find("CompleteCargoButton").GetComponent<CheckableButton>();

        _chestImage = _cargoPanel.transform.Find("TreasureChestImage").GetComponent<TreasureChestImage>();

        // Wagon buttons are taken from the orders panel in child order, and wagon i is bound to
        // order i, so there must be at least as many orders as buttons.
        _wagons = _ordersPanel.GetComponentsInChildren<Button>();
        _selectors = new TransformInterpolator[_wagons.Length];
        for (int i = 0; i < _wagons.Length; i++)
        {
            // The loop index is copied so that each listener keeps its own value rather than the
            // shared loop variable.
            int index = i;
            Utils.SetListener(_wagons[i].onClick, () => SelectOrder(index));
        }

        _cargoLabel.text = Utils.GetLocalized("Panel.Train.LoadWagon");

        Utils.SetListener(_infoButton.onClick, delegate
        {
            UIController.instance.ShowTrainStationHintPanel(this);
        });
    }

    private void CompleteCargo()
    {
        _train.CompleteCargo();
        Dismiss();
    }

    protected override void ApplyObject(object obj)
    {
        SetTitle(Utils.GetLocalized("Panel.Train.Title"));
        _train = (Train)obj;
        _ordersPanel.SetActive(_train.IsTrainWaiting());
        _orderInfoPanel.SetActive(_train.IsTrainWaiting());
        _cargoPanel.SetActive(_train.IsTrainWaiting());

        _timeLeftLabel.text = Utils.GetLocalized("Panel.Train.TrainDepartureIn");
        _timeLeftText.text = GetTrainTimeLeft();

        _ordersPanel.SetActive(true);
        _orderInfoPanel.SetActive(true);
        _cargoPanel.SetActive(true);

        // The selection survives later ApplyObject calls. Only the first call selects the first
        // wagon and enlarges it.
        if (_selectedOrderIndex < 0)
        {
            _selectedOrderIndex = 0;
            AnimateSelection(_selectedOrderIndex, true);
        }

        RefreshOrderInfo();
        RefreshCompleteCargoButton();

        // The cargo totals show the train's main reward, which is separate from the per-order
        // rewards.
        _cargoCoins.text = _train.mainReward.Count<Coins>().ToString();
        _cargoExp.text = _train.mainReward.Count<Experience>().ToString();

        RefreshWagons();
    }

    private void RefreshWagons()
    {
        List<Order> orders = _train.orders;
        for (int i = 0; i < _wagons.Length; i++)
        {
            RefreshRow(_wagons[i], orders[i]);
        }
    }

    private void RefreshRow(Button trainWagon, Order order)
    {
        Transform wagonBox = trainWagon.transform.Find("WagonBox");
        Image wagonImg = trainWagon.transform.Find("Image").GetComponent<Image>();


        // An active reward marks an order that is already completed. Its wagon shows the box of
        // goods instead of the item picture.
        bool isReward = order.reward.active;
        wagonImg.gameObject.SetActive(!isReward);
        wagonBox.gameObject.SetActive(isReward);

        if (!isReward)
        {
            // Only the first product of each order is displayed, as its sprite and a count such as
            // "x3".
            UIController.DisplaySprite(order.products[0].product.GetType(), wagonImg);
            trainWagon.transform.Find("Image/Text").GetComponent<Text>().text = string.Format("x{0}", order.products[0].count);


            // The picture's transform is reset because CompleteOrder plays the complete animation
            // on this image.
            wagonImg.transform.localScale = Vector3.one;
            wagonImg.transform.localRotation = Quaternion.identity;
            wagonImg.transform.localPosition = Vector3.zero;
        }
        else
        {
            // The box animator is turned off and its scale reset, so the box rests at full size
            // after its show animation.
            wagonBox.GetComponent<Animator>().enabled = false;
            wagonBox.localScale = Vector3.one;
        }

        // The check mark appears only for orders that are ready to deliver and not yet completed.
        trainWagon.transform.Find("Check").gameObject.SetActive(order.readyToDeliver && !isReward);

    }

    private void SelectOrder(int index)
    {
        _selectedOrderIndex = index;
        RefreshOrderInfo();

        for (int i = 0; i < _wagons.Length; i++)
        {
            AnimateSelection(i, i == index);
        }
    }

    private void AnimateSelection(int index, bool selected)
    {
        // A running selection animation is stopped before a new one starts on the same wagon.
        if (_selectors[index] != null && _selectors[index].isTransforming)
        {
            _selectors[index].Stop();
        }


        // The selected wagon scales to 1.3 and the others return to 1, over 0.5 seconds with a
        // decelerating curve.
        TransformInterpolator selector = new TransformInterpolator(_wagons[index].transform, new DecelerateInterpolator(2), 0.5f);
        selector.TransformScale(selected ? Vector3.one * 1.3f : Vector3.one, 0f);
        _selectors[index] = selector;
    }

    private void RefreshOrderInfo()
    {
        Order order = _train.orders[_selectedOrderIndex];

        Product orderItem = order.products[0].product;
        Type orderItemType = orderItem.GetType();

        UIController.DisplaySprite(orderItemType, _orderItemImage);

        _orderItemCount.text = order.products[0].FormatCount();

        // The button can be pressed only while the order is still open. It is checked and pulses
        // when the order is ready to deliver.
        _orderItemButton.interactable = !order.reward.active;
        _orderItemButton.isChecked = order.readyToDeliver;
        _orderBox.gameObject.SetActive(order.reward.active);

        _orderItemButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(order.readyToDeliver);

        Utils.SetListener(_orderItemButton.onClick, TryToCompleteOrder);

        _orderItemRewardCoins.text = order.reward.Count<Coins>().ToString();
        _orderItemRewardExperience.text = order.reward.Count<Experience>().ToString();

        _orderItemName.text = orderItem.GetName();
    }

    private void CompleteOrder()
    {
        // The selected wagon is completed, with the button's position passed along. The info and
        // cargo button are refreshed before the animations start.
        _train.CompleteWagon(_selectedOrderIndex, _orderItemButton.transform.position);
        RefreshOrderInfo();
        RefreshCompleteCargoButton();

        var wagon = _wagons[_selectedOrderIndex].transform;

        wagon.Find("Image").GetComponent<Animator>().Play("WagonCompleteItem");

        var wagonBox = wagon.Find("WagonBox").gameObject;
        wagonBox.SetActive(true);

        wagonBox.GetComponent<Animator>().Play("WagonBoxShow");
        // Rows are rebuilt 0.8 seconds later so the item and box animations can play first.
        Invoke(RefreshWagons, 0.8f);
    }

    private void TryToCompleteOrder()
    {
        Order order = _train.orders[_selectedOrderIndex];
        // The selected order's ingredients go to IngredientsManager, which is given CompleteOrder
        // as its callback.
        IngredientsManager.TryToUseIngredients(this, order.asIngredients, CompleteOrder);
    }

    protected override void LazyUpdate()
    {
        base.LazyUpdate();
        // While the train waits, the countdown shows its departure; otherwise it shows the time
        // until the next arrival.
        _timeLeftText.text = _train.IsTrainWaiting() ? GetTrainTimeLeft() : GetTimeToTrainArrival();
    }

    private string GetTimeToTrainArrival()
    {
        TimeSpan timeToTrain = GameController.trainStation.GetTimeToArrival();
        return Utils.HoursAndMinutes(timeToTrain);
    }

    private string GetTrainTimeLeft()
    {
        TimeSpan timeLeft = _train.GetTimeLeft();
        return Utils.HoursAndMinutes(timeLeft);
    }

    private void RefreshCompleteCargoButton()
    {
        bool canComplete = _train.CanCompleteCargo();
        // The button is first reset to disabled, unchecked and still, so a state that fits neither
        // case below leaves it inactive.
        _completeCargoButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(false);
        _completeCargoButton.interactable = false;
        _completeCargoButton.isChecked = false;
        _chestImage.animating = false;

        // When the cargo cannot be completed and Utils.TrueForAllNotEmpty holds for wagon.isEmpty,
        // the button offers to cast off. Confirming sends the train away and closes the panel.
        if (!canComplete && Utils.TrueForAllNotEmpty(_train.wagons, (TrainWagon wagon) => (wagon.isEmpty)))
        {
            _completeCargoButton.interactable = true;
            Utils.SetListener(_completeCargoButton.onClick, delegate
            {
                UIController.instance.ShowTrainCastOffPanel(delegate { GameController.trainStation.CastOffTheTrain(); Dismiss(); return true; }, this);
            });
        }
        else if (canComplete)
        {
            // A completable cargo makes the button checked and pulsing, animates the chest, and
            // completes the cargo on click.
            _chestImage.animating = true;
            _completeCargoButton.isChecked = true;
            _completeCargoButton.interactable = true;
            _completeCargoButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(_completeCargoButton.interactable);
            Utils.SetListener(_completeCargoButton.onClick, CompleteCargo);
        }
    }
}

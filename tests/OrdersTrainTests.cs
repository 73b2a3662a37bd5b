using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The train of the train station, on a farm the player brought to level 10 with the
/// console; each test repairs the broken station as the player does.
/// </summary>
public class OrdersTrainTests : GameWorld
{
    static TrainStation station { get { return GameController.trainStation; } }
    static Train train { get { return station.train; } }

    public OrdersTrainTests()
    {
        OrdersPlay.Start(dataPath, printed, 5000);
        Assert.True(GameController.farmLevel >= station.GetFarmMinLevel());
    }

    static void Tap(string path) { OrdersPlay.Tap(path); }

    // Repair for the price of the data, construction rushed with gems, gift box opened.
    static void RepairStation()
    {
        Tap("Buildings/Train Station");
        Assert.True(Panel.IsShowing<UpcomingFeaturePanel>());
        Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
        Tap("Buildings/Train Station");
        Tap("StatusBar/RushButton/Button");
        Tap("Buildings/Train Station");
        HostScene.Wait(4);
        OrdersPlay.ClosePopups();
        Assert.True(station.IsRepaired());
    }

    // The station shows how long until the train comes; its gems button calls it at once.
    static TrainAwaitView CallTrainEarly()
    {
        Assert.Equal(Train.TrainState.OFF, train.state);
        Tap("Buildings/Train Station");
        Assert.True(Panel.IsShowing<AlertDialog>());
        TrainAwaitView view = Panel.current.GetComponentInChildren<TrainAwaitView>();
        Assert.NotNull(view);
        Tap("AlertDialog/Wrapper/ValueButton");
        HostScene.Wait(5);
        Assert.Equal(Train.TrainState.WAITING, train.state);
        return view;
    }

    // The await view goes back to the pool with its dialog and stops counting down, so the
    // arrival time it counted to passes with no exception.
    [Fact]
    public void TheAwaitViewOfATrainCalledEarlyStopsWithItsDialog()
    {
        RepairStation();
        Assert.Empty(ExceptionsDuring(() =>
        {
            TrainAwaitView view = CallTrainEarly();
            Assert.True(ObjectPool.IsDisposed(view.gameObject));
            Text countdown = view.transform.Find("Countdown").GetComponent<Text>();
            string shown = countdown.text;
            int due = (int)station.GetTimeToArrival().TotalSeconds;
            Assert.True(due > 60);

            HostScene.Handle("time -" + due / 2);
            HostScene.Wait(2);
            Assert.Equal(shown, countdown.text);
            HostScene.Handle("time -" + (due + 60));
            HostScene.Wait(3);
            Assert.True(station.GetTimeToArrival().TotalSeconds < 0);
        }));
    }

    [Fact]
    public void RepairedStationsTrainCalledEarlyIsLoadedWagonByWagonAndLeavesWithItsCargoReward()
    {
        int coins = GameController.store.coins, price = station.GetRepairPrice().count;
        Assert.False(station.IsRepaired());
        RepairStation();
        Assert.Equal(coins - price, GameController.store.coins);
        Assert.Equal(6, train.orders.Count);

        int gems = new Gems().GetStorageCount(), rush = station.GetRushPrice().count;
        CallTrainEarly();
        Assert.Equal(gems - rush, new Gems().GetStorageCount());
        Assert.Equal(station.stopPoint.position, train.transform.position);

        // Each wagon takes its order's products from storage and pays the order's reward.
        // (One more than the wagons take, so no crop runs out and the game asks nothing.)
        foreach (IGrouping<System.Type, ProductCount> g in train.orders.Select(o => o.products[0]).GroupBy(p => p.type))
            HostScene.Handle("collect " + g.Key.Name + " " + (g.Sum(p => p.count) + 1));
        HostScene.Wait(1);
        coins = GameController.store.coins;
        int experience = GameController.farmLevelController.totalExperience, level = GameController.farmLevel;
        Tap("Buildings/Train Station");
        Assert.True(Panel.IsShowing<TrainStationPanel>());
        for (int i = 0; i < train.orders.Count; i++)
        {
            int stored = Storage.GetCount(train.orders[i].products[0].type);
            Tap("OrdersPanel/Wagon" + i);
            // The wagon's product is named beside its picture; the caption above stays the panel's.
            Assert.Equal(train.orders[i].products[0].product.GetName(), Device.Find("ItemInfoPanel/Name").GetComponent<Text>().text);
            Assert.Equal(Utils.GetLocalized("Panel.Train.LoadWagon"), Device.Find("TrainStationPanel/Wrapper/Panel/Label").GetComponent<Text>().text);
            Tap("RewardInfoPanel/Button");
            Assert.True(train.orders[i].reward.active);
            Assert.Equal(stored - train.orders[i].products[0].count, Storage.GetCount(train.orders[i].products[0].type));
        }
        HostScene.Wait(2);
        Assert.Equal(coins + train.orders.Sum(o => o.reward.Count<Coins>()) + OrdersPlay.LevelUpCoins(level), GameController.store.coins);
        Assert.Equal(experience + train.orders.Sum(o => o.reward.Count<Experience>()), GameController.farmLevelController.totalExperience);
        Assert.True(train.CanCompleteCargo());

        // The completed cargo pays the main reward; the train leaves and the next is an hour away.
        coins = GameController.store.coins;
        level = GameController.farmLevel;
        Reward main = train.mainReward;
        // It is every order's reward once more, times the train's modifiers of the data.
        Assert.Equal(Mathf.RoundToInt(train.orders.Sum(o => o.reward.Count<Coins>()) * Params.GetGeneralGameParam<float>("ORDER_TRAIN_COINS_MODIFIER")), main.Count<Coins>());
        Assert.Equal(Mathf.RoundToInt(train.orders.Sum(o => o.reward.Count<Experience>()) * Params.GetGeneralGameParam<float>("ORDER_TRAIN_EXP_MODIFIER")), main.Count<Experience>());
        Tap("CargoInfoPanel/CompleteCargoButton");
        HostScene.Wait(5);
        Assert.Equal(coins + main.Count<Coins>() + OrdersPlay.LevelUpCoins(level), GameController.store.coins);
        Assert.True(train.IsGone());
        Assert.False(train.gameObject.activeSelf);
        Assert.InRange(station.GetTimeToArrival().TotalSeconds, station.nextCargoDelay - 60, station.nextCargoDelay);
    }

    [Fact]
    public void AWagonWithoutItsProductsStaysEmptyAndTheEmptyTrainIsCastOff()
    {
        RepairStation();
        CallTrainEarly();
        int index = train.orders.FindIndex(o => !o.readyToDeliver);
        Assert.True(index >= 0);
        Order order = train.orders[index];
        int coins = GameController.store.coins, stored = Storage.GetCount(order.products[0].type);

        // Filling it asks for gems for what is missing; the player declines.
        Tap("Buildings/Train Station");
        Tap("OrdersPanel/Wagon" + index);
        Tap("RewardInfoPanel/Button");
        Assert.True(Panel.IsShowing<AlertDialog>());
        Panel.current.Dismiss();
        HostScene.Wait(1);
        Assert.False(order.reward.active);
        Assert.Equal(stored, Storage.GetCount(order.products[0].type));
        Assert.False(train.CanCompleteCargo());

        // With every wagon empty the cargo button casts the train off after a confirmation.
        Tap("CargoInfoPanel/CompleteCargoButton");
        Assert.True(Panel.IsShowing<AlertDialog>());
        Tap("AlertDialog/Wrapper/TextButton");
        HostScene.Wait(5);
        Assert.True(train.IsGone());
        Assert.Equal(coins, GameController.store.coins);
        Assert.InRange(station.GetTimeToArrival().TotalSeconds, station.nextCargoDelay - 60, station.nextCargoDelay);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the player does around the orders: starts a new farm (intro skipped, experience, coins and
/// gems from the console), closes the game's pop-ups, taps.
/// </summary>
public static class OrdersPlay
{
    public static void Start(string dataPath, List<string> printed, int experience)
    {
        SkipIntro(dataPath, printed);
        int before = GameController.farmLevelController.totalExperience;
        HostScene.Handle("expmaster " + experience);
        for (int i = 0; i < 30 && GameController.farmLevelController.totalExperience < before + experience; i++) HostScene.Wait(1);
        HostScene.Handle("coinmaster");
        HostScene.Handle("gemmaster");
        ClosePopups();
    }

    // A new farm started by the host, its intro skipped by the player.
    public static void SkipIntro(string dataPath, List<string> printed)
    {
        Events.Reset();
        TimeSync.DEBUG_OFFSET = 0;
        HostScene.Print = printed.Add;
        HostScene.Setup(dataPath);
        HostScene.Build();
        Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));
        HostScene.Wait(1);
        HostScene.Handle(":tap WrapperA/Curtain/Skip");
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
    }

    /// <summary>
    /// The player closes what the game pops up (level-ups, hints, the new day) until it stays quiet.
    /// </summary>
    public static void ClosePopups()
    {
        for (int i = 0, quiet = 0; i < 60 && quiet < 2; i++)
        {
            HostScene.Wait(1);
            if (Panel.current == null || !Panel.current.IsVisible()) { quiet++; continue; }
            quiet = 0;
            Panel.current.Dismiss();
        }
    }

    public static void Tap(string path)
    {
        HostScene.Handle(":tap " + path);
        HostScene.Wait(0.5f);
    }

    // The coins a level-up pays from the data (LevelRewards) for the levels reached since the given one.
    public static int LevelUpCoins(int fromLevel)
    {
        int coins = 0;
        for (int level = fromLevel + 1; level <= GameController.farmLevel; level++)
        {
            Reward reward = GameController.farmLevelController.GetLevelUpReward(level);
            if (reward != null) coins += reward.Count<Coins>();
        }
        return coins;
    }
}

/// <summary>
/// Truck and tractor orders of the orders board, played on a farm the host started and
/// the player brought to level 5 with the console.
/// </summary>
public class OrdersTests : IClassFixture<OrdersTests.Farm>
{
    // The farm the tests share.
    public class Farm : SharedFarm
    {
        public Farm()
        {
            OrdersPlay.Start(dataPath, printed, 400);
        }
    }

    // Each test starts on a quiet farm: what an earlier one popped up (a level-up) is closed.
    public OrdersTests()
    {
        OrdersPlay.ClosePopups();
    }

    static void Tap(string path) { OrdersPlay.Tap(path); }

    static OrdersBoard board { get { return GameController.ordersBoard; } }

    // One more than the order takes, so no crop runs out and the game asks nothing on delivery.
    static void CollectMissing(Order order)
    {
        foreach (ProductCount p in order.products)
            if (Storage.GetCount(p.type) <= p.count) HostScene.Handle("collect " + p.type.Name + " " + (p.count + 1 - Storage.GetCount(p.type)));
        HostScene.Wait(1);
        Assert.True(order.readyToDeliver);
    }

    // Opens the board and picks the slot's order on it.
    static OrderInfoPanel OpenOrder(OrderSlot slot)
    {
        Tap("Buildings/OrdersBoard");
        Assert.True(Panel.IsShowing<OrdersBoardPanel>());
        Tap("OrdersPanel/Order" + slot.index);
        return Panel.current.GetComponentInChildren<OrderInfoPanel>();
    }

    static void WaitForTruck(Func<DeliveryTruck, bool> until, float seconds = 90)
    {
        for (float t = 0; t < seconds && !until(board.deliveryTruck); t += Engine.FixedStep) HostScene.Frame();
    }

    [Fact]
    public void TruckTakesAnOrderFromStorageAlongItsRoadAndItsRewardIsClaimedOnItsReturn()
    {
        DeliveryTruck truck = board.deliveryTruck;
        OrderSlot slot = board.GetOrderSlots().First(s => s.isTruckSlot && s.order != null);
        Order order = slot.order;
        Assert.True(order.destination.isTruckOrderRoad);
        CollectMissing(order);
        Dictionary<Type, int> stored = order.products.ToDictionary(p => p.type, p => Storage.GetCount(p.type));
        int coins = GameController.store.coins, experience = GameController.farmLevelController.totalExperience, level = GameController.farmLevel;

        OrderInfoPanel info = OpenOrder(slot);
        Assert.Equal(order.reward.Count<Coins>().ToString(), info.transform.Find("Reward/CoinsText").GetComponent<Text>().text);
        Tap("OrderInfoPanel/Buttons/DeliverTruck");
        HostScene.Wait(2);

        // The products left the storage and the truck drives to the order's road and back.
        Assert.True(truck.isInDelivery);
        Assert.NotSame(order, slot.order);
        foreach (ProductCount p in order.products) Assert.Equal(stored[p.type] - p.count, Storage.GetCount(p.type));
        Vector3 parking = GameController.parking.deliveryTruckSlot.incoming.transform.position;
        float farthest = 0;
        WaitForTruck(t => { farthest = Mathf.Max(farthest, Vector3.Distance(t.transform.position, parking)); return t.isDone; });
        Assert.True(truck.isDone);
        Assert.True(farthest > Vector3.Distance(parking, order.destination.incoming.transform.position) - 0.5f);
        Assert.Equal(coins, GameController.store.coins);

        Tap("Objects/DeliveryTruck");
        HostScene.Wait(3);
        Assert.False(truck.isInDelivery || truck.isDone);
        Assert.Equal(coins + order.reward.Count<Coins>() + OrdersPlay.LevelUpCoins(level), GameController.store.coins);
        Assert.Equal(experience + order.reward.Count<Experience>(), GameController.farmLevelController.totalExperience);
    }

    [Fact]
    public void AnOrderIsNotSentWithoutItsProductsNorWhileTheTruckIsOut()
    {
        DeliveryTruck truck = board.deliveryTruck;
        OrderSlot missing = board.GetOrderSlots().First(s => s.isTruckSlot && s.order != null);
        Order order = missing.order;
        // The farm is one short of the order's first product (an earlier test may have left it in stock).
        ProductCount need = order.products.First();
        if (Storage.GetCount(need.type) >= need.count) Storage.Remove(need.type, Storage.GetCount(need.type) - need.count + 1);
        HostScene.Wait(1);
        Assert.False(order.readyToDeliver);
        OrderInfoPanel info = OpenOrder(missing);
        Assert.False(info._buttonDeliverTruck.button.interactable);
        Tap("OrderInfoPanel/Buttons/DeliverTruck");
        HostScene.Wait(2);
        Assert.Same(order, missing.order);
        Assert.False(truck.isInDelivery);

        // Another order goes out; while the truck is away the first, now ready, waits.
        OrderSlot other = board.GetOrderSlots().First(s => s.isTruckSlot && s.order != null && s != missing);
        CollectMissing(other.order);
        CollectMissing(order);
        Panel.current.Dismiss();
        OpenOrder(other);
        Tap("OrderInfoPanel/Buttons/DeliverTruck");
        HostScene.Wait(2);
        Assert.True(truck.isInDelivery);
        info = OpenOrder(missing);
        Assert.False(info._buttonDeliverTruck.button.interactable);
        Tap("OrderInfoPanel/Buttons/DeliverTruck");
        HostScene.Wait(2);
        Assert.Same(order, missing.order);
        Panel.current.Dismiss();

        WaitForTruck(t => t.isDone);
        Tap("Objects/DeliveryTruck");
        Assert.False(truck.isInDelivery || truck.isDone);
    }

    [Fact]
    public void ARemovedOrderLeavesItsSlotWaitingAndARushFillsItForGems()
    {
        OrderSlot slot = board.GetOrderSlots().First(s => s.isTruckSlot && s.order != null);
        Order removed = slot.order;
        int gems = new Gems().GetStorageCount();

        OpenOrder(slot);
        Tap("OrderInfoPanel/Buttons/Remove");
        Assert.Null(slot.order);
        Assert.True(slot.waiting);
        // The board shows the empty slot with its countdown and the rush price of a short wait.
        NoOrderInfoPanel empty = Panel.current.GetComponentInChildren<NoOrderInfoPanel>();
        Assert.True(empty.gameObject.activeInHierarchy);
        RushButton rush = empty.GetComponentInChildren<RushButton>();
        int price = Mathf.RoundToInt(Params.GetGeneralGameParam<int>("ORDER_MAX_RUSH_PRICE") * 0.25f);
        Assert.Equal(price, rush.rushPriceAmount);

        Tap("NoOrderInfoPanel/RushButton/Button");
        Assert.False(slot.waiting);
        Assert.NotNull(slot.order);
        Assert.NotSame(removed, slot.order);
        Assert.Equal(gems - price, new Gems().GetStorageCount());
        Panel.current.Dismiss();
    }

    [Fact]
    public void RepairedTractorTakesItsOrderFromStorageToItsRoadAndHomeOnTheFieldPath()
    {
        Tractor building = UnityEngine.Object.FindObjectOfType<Tractor>();
        int coins = GameController.store.coins, price = building.GetRepairPrice().count;
        // The ruin is repaired for the price of the data, its construction rushed with gems and its
        // gift box opened.
        Tap("Buildings/Tractor");
        Assert.True(Panel.IsShowing<UpcomingFeaturePanel>());
        Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
        Assert.Equal(coins - price, GameController.store.coins);
        Tap("Buildings/Tractor");
        Tap("StatusBar/RushButton/Button");
        Tap("Buildings/Tractor");
        HostScene.Wait(4);
        OrdersPlay.ClosePopups();
        Assert.True(building.IsRepaired());
        TractorController tractor = GameController.tractor;
        Assert.NotNull(tractor);

        OrderSlot slot = board.GetOrderSlots()[6];
        Order order = slot.order;
        Assert.True(order.destination.isTractorOrderRoad);
        CollectMissing(order);
        ProductCount cargo = order.products[0];
        int stored = Storage.GetCount(cargo.type);
        coins = GameController.store.coins;
        int experience = GameController.farmLevelController.totalExperience, reward = order.reward.Count<Coins>();
        OpenOrder(slot);
        Tap("OrderInfoPanel/Buttons/DeliverTractor");
        HostScene.Wait(2);
        Assert.Equal(CargoController.Step.LOAD, tractor.cargo.step);
        Assert.Equal(stored - cargo.count, Storage.GetCount(cargo.type));

        // The console drives it along the field path past the storage, the order's road and home.
        List<CargoController.Step> steps = new List<CargoController.Step>();
        HostScene.Handle("dt");
        for (float t = 0; t < 90 && tractor.cargo.hasCargo; t += Engine.FixedStep)
        {
            HostScene.Frame();
            if (!steps.Contains(tractor.cargo.step)) steps.Add(tractor.cargo.step);
        }
        Assert.Equal(new[] { CargoController.Step.LOAD, CargoController.Step.DELIVER, CargoController.Step.COLLECT_REWARD, CargoController.Step.NONE }, steps);
        HostScene.Wait(8);
        // A bonus pays a fifth of the reward and leaves the order's own as it was.
        Assert.Equal(reward, order.reward.Count<Coins>());
        Assert.True(GameController.store.coins >= coins + order.reward.Count<Coins>());
        Assert.True(GameController.farmLevelController.totalExperience >= experience + order.reward.Count<Experience>());
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Disco, weather, the casino's wheel, the promo guy and the time-limited offers, an
/// animal's poo, and the jobs that need the game's server (roadside shop, global events), played on a
/// farm the host started and the player brought to level 16 with the console.
/// </summary>
public class RoadsideWeatherPromoTests : IClassFixture<RoadsideWeatherPromoTests.Farm>
{
    public class Farm : SharedFarm
    {
        public Farm()
        {
            Directory.CreateDirectory(dataPath);
            OrdersPlay.Start(dataPath, printed, 20000);
        }
    }

    readonly Farm _farm;
    public RoadsideWeatherPromoTests(Farm farm) { _farm = farm; }

    static string Console(string line) { return HostScene.Submit(line); }

    // What a wheel reward adds to: coins for a jackpot star, the decorations storage, experience, a storage.
    static int Held(Product reward)
    {
        if (reward is JackpotStar || reward is Coins) return GameController.store.coins;
        if (reward is Gems) return GameController.store.gems;
        if (reward is PackedDecoration) return Storage.decorationsStorage.Count(((PackedDecoration)reward).type);
        if (reward is Experience) return GameController.farmLevelController.totalExperience;
        return Storage.GetCount(reward.GetType());
    }

    static string PanelTitle() { return Panel.current.transform.Find("Wrapper/Title").GetComponent<Text>().text; }

    [Fact]
    public void TheDiscoStartedFromItsPanelSpeedsUpProductionUntilItEndsTwiceInARow()
    {
        DiscoHummer hummer = GameController.instance.discoHummer;
        AudioSource music = hummer.GetComponent<AudioSource>();
        var well = GameController.well.GetComponent<BuildingProductionController>();
        Assert.Equal(1f, well.GetProductionSpeedMultiplier());

        for (int round = 0; round < 2; round++)
        {
            // What another job left open (a medal's panel) is closed first.
            OrdersPlay.ClosePopups();
            HostScene.Handle(":tap Board/DiscoHummer");
            HostScene.Wait(1);
            HostScene.Handle(":tap DiscoPanel/Wrapper/OfferPanel/ActivateButton");
            HostScene.Wait(4);
            Assert.True(hummer.DiscoStarted());
            Assert.True(music.isPlaying);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<DiscoLayer>());
            Assert.Equal(1 + Params.GetGeneralGameParam<float>("DISCO_PRODUCTION_BONUS"), well.GetProductionSpeedMultiplier());

            // Its end takes the layer off the canvas and stops the music.
            HostScene.Wait(hummer.duration);
            Assert.False(hummer.DiscoStarted());
            Assert.Equal(1f, well.GetProductionSpeedMultiplier());
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<DiscoLayer>());
            Assert.False(music.isPlaying);
        }
    }

    [Fact]
    public void WeatherFromTheConsoleTakesItsShareOffTheFavouredProduction()
    {
        Recipe wheat = RecipesManager.GetRecipe(typeof(Wheat));
        Assert.EndsWith("Weather set to rainy", Console("weather rainy"));
        Assert.Equal(WeatherController.WeatherType.RAINY, GameController.weatherController.currentForecast.weatherType);
        int bonus = Params.GetGeneralGameParam<int>("WEATHER_BONUS_RAINY");
        Assert.Equal(bonus, GameController.weatherController.percentBonus);
        int cut = Mathf.RoundToInt(wheat.productionTime * bonus / 100f);
        // The seconds a field's production controller takes off the seed recipe (BuildingProductionController.GetProductionTime).
        Assert.InRange(GameController.bonuses.GetBonusTypeCount<Time>(typeof(Field), wheat), cut - 1, cut + 1);
        Assert.True(cut > 0);

        // Clouds favour nothing; an unknown weather leaves the forecast as it was.
        Console("weather cloudy");
        Assert.Equal(0, GameController.bonuses.GetBonusTypeCount<Time>(typeof(Field), wheat));
        Assert.EndsWith("Invalid argument Rainy", Console("weather Rainy"));
        Assert.Equal(WeatherController.WeatherType.CLOUDY, GameController.weatherController.currentForecast.weatherType);
    }

    [Fact]
    public void ServerJobsShowTheOfflineAlertAndMedalsComeFromTheConsole()
    {
        // The own shop and the post box with the other farms' shops (to buy from them) need the server.
        foreach (string building in new[] { "Market/MyRoadsideShop", "Buildings/PostBox", "City/EventsBoard" })
        {
            OrdersPlay.Tap(building);
            Assert.IsType<AlertDialog>(Panel.current);
            Assert.Equal("UI.YoureOffline", PanelTitle());
            Panel.current.Dismiss();
            HostScene.Wait(1);
        }
        Assert.False(Panel.IsShowing<RoadsideShopPanel>());
        Assert.EndsWith("Gold medal given", Console("medal gold"));
    }

    // The game's clock goes forward by a negative offset of the console's time.
    static void SetClock(DateTime at, string controller = "PromoGuyEventController")
    {
        Console("time " + (TimeSync.DEBUG_OFFSET - (long)(at - Utils.CurrentTime()).TotalSeconds));
        Console("CALL " + controller + ".Refresh");
        // A new day greets the player first.
        OrdersPlay.ClosePopups();
    }

    [Fact]
    public void PromoGuysDecorationsOpenOnMondayEveningAndEndOnTheirTimeThenHisChestsSellAtTheirDiscount()
    {
        PromoGuyEventController promo = GameController.promoGuyStand.eventController;
        GameObject boxes = GameController.promoGuyStand.transform.Find("PromoTent/default/Boxes").gameObject;
        DateTime monday = Utils.CurrentTime().Date.AddDays(1);
        while (monday.DayOfWeek != DayOfWeek.Monday) monday = monday.AddDays(1);
        try
        {
            // On Monday at noon no promo is on, whatever day the test runs.
            SetClock(monday.AddHours(12));
            Assert.Null(promo.activePromo);
            // The promo guy of a promo on at the real time drives away before he is called again.
            MovementController van = GameController.instance.persons["PromoGuy"].vehicle.GetComponent<FarmVisitorTruckController>();
            for (int i = 0; i < 240 && van.isMoving; i++) HostScene.Wait(0.5f);
            // The decorations promo begins Monday at 18:00 and lasts its hours of the data.
            SetClock(monday.AddHours(19));
            Assert.NotNull(promo.activePromo);
            Assert.True(promo.activePromo.IsDecorationsPromo());
            Assert.True(boxes.activeSelf);
            SetClock(promo.activePromo.endDate.AddMinutes(1));
            Assert.Null(promo.activePromo);
            Assert.False(boxes.activeSelf);

            // Two days later, on Saturday evening, the chests promo (from Friday 18:00) is on.
            SetClock(monday.AddDays(5).AddHours(19));
            Assert.NotNull(promo.activePromo);
            Assert.False(promo.activePromo.IsDecorationsPromo());
            Type chest = promo.activePromo.items[0];
            ProductCount price = TreasureChestsManager.GetTreasureChestPrice(chest);
            int paid = Mathf.RoundToInt(price.count * (1 - promo.activePromo.discount / 100f));
            int money = price.product is Gems ? GameController.store.gems : GameController.store.coins;
            OrdersPlay.Tap("PromoGuyStand");
            Assert.True(Panel.IsShowing<PromoGuyPanel>());
            Assert.Equal(paid.ToString(), Panel.current.transform.Find("Wrapper/Item1/BuyButton/Text").GetComponent<Text>().text);
            OrdersPlay.Tap("PromoGuyPanel/Wrapper/Item1/BuyButton");
            HostScene.Wait(3);
            Assert.Equal(money - paid, price.product is Gems ? GameController.store.gems : GameController.store.coins);
            Assert.True(GameController.home.HasTreasureChest(chest));
            // One purchase ends the offer.
            Assert.Null(promo.activePromo);
            Assert.False(Panel.IsShowing<PromoGuyPanel>());
        }
        finally
        {
            Console("time 0");
            OrdersPlay.ClosePopups();
        }
    }

    // The game shows no sale (IAPSaleManager.CanShowSales is false): its HUD button stays hidden.
    [Fact]
    public void TheSaleButtonStaysHidden()
    {
        Assert.False(UIController.hud.iapSaleButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ATimeLimitedOfferShowsItsHudButtonOpensOnlyTheOfflineAlertAndEndsOnItsTime()
    {
        TimeLimitedOffersManager offers = GameController.timeLimitedOffersManager;
        GameObject button = UIController.hud.timeLimitedOfferButton.gameObject;
        try
        {
            Console("CALL TimeLimitedOffersManager.Refresh");
            TimedEvent offer = offers.currentEvent;
            Assert.NotNull(offer);
            SetClock(Utils.CurrentTime() + offer.timeToActivate + TimeSpan.FromMinutes(1), "TimeLimitedOffersManager");
            Assert.Same(offer, offers.activeDiscount);
            Assert.True(button.activeInHierarchy);
            // The offer is bought through the store, which is offline here.
            OrdersPlay.Tap("PromoButtons/TimeLimitedOfferButton");
            Assert.IsType<AlertDialog>(Panel.current);
            Assert.Equal("UI.YoureOffline", PanelTitle());
            Panel.current.Dismiss();

            SetClock(offer.endDate.AddMinutes(1), "TimeLimitedOffersManager");
            Assert.Null(offers.activeDiscount);
            Assert.False(button.activeInHierarchy);
        }
        finally
        {
            Console("time 0");
            OrdersPlay.ClosePopups();
        }
    }

    [Fact]
    public void TheRepairedCasinosWheelSpendsItsSpinOnOneRewardAndGrantsNoSpinFromAds()
    {
        if (!Town.casino.IsRepaired())
        {
            // The casino is repaired as the player does: bought, rushed with gems, its gift box opened.
            OrdersPlay.Tap("Buildings/Casino");
            OrdersPlay.Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Casino");
            OrdersPlay.Tap("StatusBar/RushButton/Button");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Casino");
            HostScene.Wait(5);
            OrdersPlay.ClosePopups();
        }
        Assert.True(Town.casino.IsRepaired());
        // Spins come from ads (none is ever ready here), jackpot stars or a quest step; the console gives one.
        Console("CALL Casino.AddSpin");
        OrdersPlay.Tap("Buildings/Casino");
        Assert.True(Panel.IsShowing<CasinoPanel>());
        var wheel = Panel.current.GetComponentInChildren<WheelOfFortune>();
        Text label = Panel.current.transform.Find("WheelOfFortunePanel/JackpotPanel/FreeSpinLabel").GetComponent<Text>();
        Assert.Equal("Spins: 1", label.text);

        int coins = GameController.store.coins;
        HostScene.Handle(":drag WheelOfFortunePanel/WheelOfFortune JackpotPanel/Label");
        Assert.True(wheel.isSpinning);
        Assert.Equal(0, Town.casino.GetSpins());
        var field = typeof(WheelOfFortune).GetField("_rewardProduct", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        for (int i = 0; i < 1500 && field.GetValue(wheel) == null; i++) HostScene.Frame();
        Product reward = (Product)field.GetValue(wheel);
        Assert.NotNull(reward);
        int before = Held(reward);
        for (int i = 0; i < 60 && wheel.isSpinning; i++) HostScene.Wait(1);
        HostScene.Wait(3);

        if (reward is JackpotStar)
        {
            // A jackpot star pays its coins and gives the next spin.
            Assert.Equal(coins + Params.GetGeneralGameParam<int>("CASINO_WHEEL_OF_FORTUNE_JACKPOT_PER_FARM_LEVEL") * GameController.farmLevel, GameController.store.coins);
            Assert.Equal("Spins: 1", label.text);
        }
        else
        {
            Assert.True(Held(reward) > before, reward + " not paid");
            // With no spin left the ad button stays hidden (no ad is ready) and the wheel no longer turns.
            Assert.Equal("No ads available", label.text);
            Assert.False(Panel.current.transform.Find("WheelOfFortunePanel/JackpotPanel/NewSpinButton").gameObject.activeSelf);
            HostScene.Handle(":drag WheelOfFortunePanel/WheelOfFortune JackpotPanel/Label");
            Assert.False(wheel.isSpinning);
        }
        Panel.current.Dismiss();
        OrdersPlay.ClosePopups();
    }

    [Fact]
    public void AnAnimalsPooIsCollectedForExperienceAndNoMoreThanTheMostLieAbout()
    {
        if (GameController.animals.Count == 0)
        {
            // Poo comes from animals: a henhouse is bought, built and opened, then a chicken put in it.
            HostScene.Handle(":look CameraSpots/Spot1");
            OrdersPlay.Tap("Canvas3D/HUD/ButtonShop");
            Device.Drag(AnimalPlay.ShopRow(typeof(Henhouse)), GameObject.Find("CameraSpots/Spot1"));
            HostScene.Wait(2);
            Henhouse henhouse = GameController.buildings.OfType<Henhouse>().Single();
            AnimalPlay.Later(henhouse.GetConstructionTime() + 1);
            AnimalPlay.Tap(henhouse);
            HostScene.Wait(3);
            OrdersPlay.ClosePopups();
            AnimalPlay.Tap(henhouse);
            Device.Drag(AnimalPlay.ShopRow(typeof(Chicken)), henhouse.gameObject);
            HostScene.Wait(2);
            OrdersPlay.ClosePopups();
        }
        Assert.NotEmpty(GameController.animals);
        // An animal poos every ten minutes of play; the console makes it poo now, more times than the most.
        int most = Params.GetGeneralGameParam<int>("POOS_MAX");
        for (int i = 0; i <= most; i++) Console("CALL PooController.SpawnAnimalPoo True True");
        HostScene.Wait(2);
        Poo[] poos = UnityEngine.Object.FindObjectsOfType<Poo>();
        Assert.Equal(most, poos.Length);

        int experience = GameController.farmLevelController.totalExperience;
        Device.Tap(poos[0].gameObject);
        HostScene.Wait(2);
        Assert.Equal(experience + Params.GetGeneralGameParam<int>("POO_EXPERIENCE"), GameController.farmLevelController.totalExperience);
        Assert.Equal(most - 1, UnityEngine.Object.FindObjectsOfType<Poo>().Length);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 20: weather, the promo guy and the jobs that need the game's server (roadside shop, global
/// events), played on a farm the host started and the player brought to level 16 with the console.
/// </summary>
public class RoadsideWeatherPromoTests : IClassFixture<RoadsideWeatherPromoTests.Farm>
{
    public class Farm : IDisposable
    {
        readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        readonly Action<string> _print = HostScene.Print;
        public readonly List<string> printed = new List<string>();

        public Farm()
        {
            Directory.CreateDirectory(_dataPath);
            OrdersPlay.Start(_dataPath, printed, 20000);
        }

        public void Dispose()
        {
            HostScene.Print = _print;
            Engine.Reset();
            Events.Reset();
            TimeSync.DEBUG_OFFSET = 0;
            try { Directory.Delete(_dataPath, true); } catch (IOException) { }
        }
    }

    readonly Farm _farm;
    public RoadsideWeatherPromoTests(Farm farm) { _farm = farm; }

    static string Console(string line) { return HostScene.Submit(line); }

    static string PanelTitle() { return Panel.current.transform.Find("Wrapper/Title").GetComponent<Text>().text; }

    [Fact]
    public void TheDiscoStartedFromItsPanelSpeedsUpProductionUntilItEnds()
    {
        DiscoHummer hummer = GameController.instance.discoHummer;
        var well = GameController.well.GetComponent<BuildingProductionController>();
        Assert.Equal(1f, well.GetProductionSpeedMultiplier());

        HostScene.Handle(":tap Board/DiscoHummer");
        HostScene.Wait(1);
        HostScene.Handle(":tap DiscoPanel/Wrapper/OfferPanel/ActivateButton");
        HostScene.Wait(4);
        Assert.True(hummer.DiscoStarted());
        Assert.Equal(1 + Params.GetGeneralGameParam<float>("DISCO_PRODUCTION_BONUS"), well.GetProductionSpeedMultiplier());

        HostScene.Wait(hummer.duration);
        Assert.False(hummer.DiscoStarted());
        Assert.Equal(1f, well.GetProductionSpeedMultiplier());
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
        foreach (string building in new[] { "Market/MyRoadsideShop", "City/EventsBoard" })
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

    [Fact]
    public void PromoGuyOpensHisStandOnMondayEvening()
    {
        PromoGuyEventController promo = GameController.promoGuyStand.eventController;
        Assert.Null(promo.activePromo);
        // The sandbox clock is Sunday afternoon: the decorations promo begins Monday at 18:00.
        DateTime monday = promo.GetNextEventDate().AddHours(1);
        Console("time " + (long)(monday - Utils.CurrentTime()).TotalSeconds);
        Console("CALL PromoGuyEventController.Refresh");
        HostScene.Wait(5);
        try
        {
            Assert.NotNull(promo.activePromo);
            Assert.True(promo.activePromo.started);
            Assert.True(GameController.promoGuyStand.transform.Find("PromoTent/default/Boxes").gameObject.activeSelf);
        }
        finally
        {
            Console("time 0");
        }
    }
}

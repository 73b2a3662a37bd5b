using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// How a player plays on a farm the host started: taps and drags through the host and
/// lines typed into the game's console.
/// </summary>
public static class AnimalPlay
{
    /// <summary>
    /// A new farm: intro skipped, experience from the console, the pop-ups of the level-ups closed.
    /// </summary>
    public static void Start(string dataPath, List<string> printed, int experience)
    {
        OrdersPlay.SkipIntro(dataPath, printed);
        int before = GameController.farmLevelController.totalExperience;
        HostScene.Handle("expmaster " + experience);
        for (int i = 0; i < 60 && GameController.farmLevelController.totalExperience < before + experience; i++) HostScene.Wait(1);
        ClosePopups();
    }

    public static void ClosePopups()
    {
        OrdersPlay.ClosePopups();
    }

    public static void Tap(string path)
    {
        Assert.NotNull(Device.Find(path));
        HostScene.Handle(":tap " + path);
        HostScene.Wait(0.5f);
    }

    public static void Tap(Component c)
    {
        Device.Tap(c.gameObject);
        HostScene.Wait(0.5f);
    }

    public static void Drag(string from, Component to)
    {
        GameObject item = Device.Find(from);
        Assert.NotNull(item);
        Device.Drag(item, to.gameObject);
        HostScene.Wait(1);
    }

    /// <summary>
    /// The row of the shop that sells the type.
    /// </summary>
    public static GameObject ShopRow(Type type)
    {
        Assert.True(Panel.IsShowing<ShopPanel>());
        ListItem row = Panel.current.GetComponentsInChildren<ListItem>().First(li => li.tagObject is ShopItem && ((ShopItem)li.tagObject).type == type);
        return row.gameObject;
    }

    /// <summary>
    /// The clock of the game jumps ahead, as `time` in the console does.
    /// </summary>
    public static void Later(int seconds)
    {
        HostScene.Handle("time " + (TimeSync.DEBUG_OFFSET - seconds));
        HostScene.Wait(1);
    }

    /// <summary>
    /// The cloud over a map object that shows the picture of the type (a heart for love).
    /// </summary>
    public static GameObject CloudOver(Component target, Type shows)
    {
        string picture = UIController.GetSprite(shows).name;
        Vector3 at = Camera.main.WorldToScreenPoint(target.transform.position);
        CloudMessage cloud = UnityEngine.Object.FindObjectsOfType<CloudMessage>()
            .Where(c => c.gameObject.activeInHierarchy && c.GetComponentsInChildren<UnityEngine.UI.Image>().Any(i => i.sprite != null && i.sprite.name == picture))
            .OrderBy(c => Vector2.Distance(at, c.transform.position)).FirstOrDefault();
        Assert.NotNull(cloud);
        return cloud.transform.Find("Button").gameObject;
    }

    /// <summary>
    /// A tab of a panel, shown or not.
    /// </summary>
    public static void TapTab(string panel, string tab)
    {
        Tap(Device.Find(panel + "/Tabs/" + tab) != null ? panel + "/Tabs/" + tab : panel + "/InactiveTabs/" + tab);
    }

    public static void WaitUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += Engine.FixedStep) HostScene.Frame();
    }
}

/// <summary>
/// Farm animals: a henhouse and a chicken bought in the shop, fed with feed from the
/// silo, eggs collected into the barn, production rushed, and the love of the animals claimed.
/// </summary>
public class FarmAnimalTests : IClassFixture<FarmAnimalTests.Farm>
{
    /// <summary>
    /// A farm at level 5 where the player bought a henhouse (built, its gift box opened) and a chicken.
    /// </summary>
    public class Farm : SharedFarm
    {
        public readonly int coinsAtStart, coinsAfterHenhouse, coinsAfterChicken;
        public readonly Henhouse henhouse;
        public readonly Chicken chicken;

        public Farm()
        {
            AnimalPlay.Start(dataPath, printed, 300);
            coinsAtStart = GameController.store.coins;
            AnimalPlay.Tap("Canvas3D/HUD/ButtonShop");
            Device.Drag(AnimalPlay.ShopRow(typeof(Henhouse)), GameObject.Find("CameraSpots/Spot3"));
            HostScene.Wait(2);
            coinsAfterHenhouse = GameController.store.coins;
            henhouse = GameController.buildings.OfType<Henhouse>().Single();
            AnimalPlay.Later(henhouse.GetConstructionTime() + 1);
            AnimalPlay.Tap(henhouse);
            HostScene.Wait(3);
            AnimalPlay.ClosePopups();
            // An empty pen opens the shop at its animal.
            AnimalPlay.Tap(henhouse);
            Device.Drag(AnimalPlay.ShopRow(typeof(Chicken)), henhouse.gameObject);
            HostScene.Wait(2);
            coinsAfterChicken = GameController.store.coins;
            chicken = henhouse.animals.OfType<Chicken>().FirstOrDefault();
            AnimalPlay.ClosePopups();
        }
    }

    readonly Farm _farm;

    public FarmAnimalTests(Farm farm)
    {
        _farm = farm;
        AnimalPlay.ClosePopups();
        Assert.NotNull(_farm.chicken);
    }

    Chicken chicken { get { return _farm.chicken; } }

    void OpenHenhouse()
    {
        AnimalPlay.ClosePopups();
        AnimalPlay.Tap(_farm.henhouse);
        Assert.True(Panel.IsShowing<AnimalBuildingInfoPanel>());
    }

    // The pen's panel: its first action feeds, its second collects; each is dragged onto the chicken.
    void Feed()
    {
        OpenHenhouse();
        AnimalPlay.Drag("IconicItem#1", chicken);
    }

    void Collect()
    {
        OpenHenhouse();
        AnimalPlay.Drag("IconicItem#2", chicken);
    }

    void HaveFeed(int count)
    {
        int missing = count - Storage.GetCount(typeof(ChickenFeed));
        if (missing > 0) HostScene.Handle("collect ChickenFeed " + missing);
    }

    // A chicken that made its egg gives it up; one still laying is left to finish first.
    void MakeIdle()
    {
        if (chicken.productionController.IsInProduction()) AnimalPlay.Later(chicken.productionController.GetSecondsLeft() + 1);
        if (chicken.productionController.IsProductReady()) Collect();
        AnimalPlay.ClosePopups();
        Assert.True(chicken.productionController.IsIdle());
    }

    [Fact]
    public void AHenhouseAndAChickenAreBoughtForTheirPricesAndACowIsNotLetIntoTheHenhouse()
    {
        Assert.Equal(Building.GetParameter<int>(typeof(Henhouse), Params.PRICE), _farm.coinsAtStart - _farm.coinsAfterHenhouse);
        Assert.Equal(FarmAnimal.GetParameter<int>(typeof(Chicken), Params.PRICE), _farm.coinsAfterHenhouse - _farm.coinsAfterChicken);
        Assert.True(_farm.henhouse.constructionReady);
        Assert.Same(_farm.henhouse, chicken.building);
        Assert.Contains(chicken, GameController.animals);

        int coins = GameController.store.coins;
        AnimalPlay.Tap("Canvas3D/HUD/ButtonShop");
        AnimalPlay.TapTab("ShopPanel", "Animals");
        Device.Drag(AnimalPlay.ShopRow(typeof(Cow)), _farm.henhouse.gameObject);
        HostScene.Wait(2);
        Assert.Equal(coins, GameController.store.coins);
        Assert.DoesNotContain(GameController.animals, a => a is Cow);
        Assert.Equal(1, _farm.henhouse.animals.Count);
    }

    [Fact]
    public void AFedChickenLaysAnEggInItsTimeAndTheEggIsCollectedIntoTheBarn()
    {
        MakeIdle();
        HaveFeed(1);
        int feed = Storage.GetCount(typeof(ChickenFeed)), eggs = Storage.GetCount(typeof(Egg));

        Feed();
        Assert.Equal(feed - 1, Storage.GetCount(typeof(ChickenFeed)));
        Assert.True(chicken.productionController.IsInProduction());
        int seconds = chicken.productionController.GetSecondsLeft();
        Assert.InRange(seconds, RecipesManager.GetRecipe(typeof(Egg)).productionTime - 5, RecipesManager.GetRecipe(typeof(Egg)).productionTime);

        // Not ready halfway; ready once its time has passed, and then the egg goes to the barn.
        AnimalPlay.Later(seconds / 2);
        Assert.False(chicken.productionController.IsProductReady());
        AnimalPlay.Later(seconds / 2 + 2);
        Assert.True(chicken.productionController.IsProductReady());
        Collect();
        Assert.Equal(eggs + 1, Storage.GetCount(typeof(Egg)));
        Assert.Same(Storage.barn, Storage.ForType(typeof(Egg)));
        Assert.True(chicken.productionController.IsIdle());
    }

    [Fact]
    public void WithNoFeedInTheSiloTheFeedIsOfferedForGemsAndTheChickenStaysHungryUntilItIsBought()
    {
        MakeIdle();
        int feed = Storage.GetCount(typeof(ChickenFeed));
        if (feed > 0) Storage.Remove(typeof(ChickenFeed), feed);
        int gems = GameController.store.gems, price = new ChickenFeed().GetGemsValue().count;
        Assert.True(price > 0);

        Feed();
        Assert.True(Panel.IsShowing<AlertDialog>());
        Assert.True(chicken.productionController.IsIdle());
        Panel.current.Dismiss();
        HostScene.Wait(1);
        Assert.True(chicken.productionController.IsIdle());
        Assert.Equal(gems, GameController.store.gems);

        Feed();
        AnimalPlay.Tap("AlertDialog/Wrapper/ValueButton");
        Assert.Equal(gems - price, GameController.store.gems);
        Assert.True(chicken.productionController.IsInProduction());
        Assert.Equal(0, Storage.GetCount(typeof(ChickenFeed)));
        MakeIdle();
    }

    [Fact]
    public void RushingALayingChickenCostsGemsAndTheEggIsReadyAtOnce()
    {
        MakeIdle();
        HaveFeed(1);
        Feed();
        Assert.True(chicken.productionController.IsInProduction());
        AnimalPlay.ClosePopups();

        // The farm's love button lists the animals; the chicken's row opens its panel with the rush.
        AnimalPlay.Tap("FarmLoveIndicator/BadgedButton");
        AnimalPlay.Tap("AnimalListItem");
        Assert.True(Panel.IsShowing<ProducingAnimalPanel>());
        int gems = GameController.store.gems, price = chicken.productionController.GetRushPrice();
        Assert.True(price > 0);
        AnimalPlay.Tap("AnimalPanelContent/StatusBar/RushButton/Button");
        Assert.Equal(gems - price, GameController.store.gems);
        Assert.True(chicken.productionController.IsProductReady());
        MakeIdle();
    }

    // Nothing in the game adds or starts AnimalStrokeController: a tap on the chicken opens its own
    // panel; made untappable, as the tutorial's feeding makes it, the tap goes on to its pen. Its
    // panel, also from the love list, holds it still and facing the camera.
    [Fact]
    public void ATappedChickenOpensItsOwnPanelOrWhenUntappableItsPensAndItsPanelHoldsItStillUntilClosed()
    {
        if (chicken.hasLoveToCollect) AnimalPlay.Tap(AnimalPlay.CloudOver(chicken, typeof(Love)).transform);
        AnimalPlay.Tap(chicken);
        Assert.True(Panel.IsShowing<ProducingAnimalPanel>());
        Assert.Same(chicken, ((ProducingAnimalPanel)Panel.current).animal);
        AnimalPlay.ClosePopups();
        chicken.interactable = false;
        AnimalPlay.Tap(chicken);
        chicken.interactable = true;
        Assert.True(Panel.IsShowing<AnimalBuildingInfoPanel>());
        Assert.False(chicken.focused);
        AnimalPlay.ClosePopups();

        AnimalPlay.Tap("FarmLoveIndicator/BadgedButton");
        AnimalPlay.Tap("AnimalListItem");
        Assert.True(Panel.IsShowing<ProducingAnimalPanel>());
        Assert.Same(chicken, ((ProducingAnimalPanel)Panel.current).animal);
        Assert.True(chicken.focused);
        Vector3 at = chicken.transform.position;
        HostScene.Wait(5);
        Assert.Equal(at, chicken.transform.position);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, chicken.transform.rotation), 0);
        AnimalPlay.ClosePopups();
        Assert.False(chicken.focused);
    }

    [Fact]
    public void LoveFromFeedingIsCollectedFromItsCloudAndTheFarmLoveChestIsClaimed()
    {
        FarmLoveController love = GameController.farmLoveController;
        // Each feed gives the chicken a heart, collected by tapping the cloud over it.
        for (int i = 0; i < 5 && love.farmHappiness < Params.GetGeneralGameParam<int>("DAILY_REWARD_WOODEN_CHEST_TRESHOLD"); i++)
        {
            MakeIdle();
            HaveFeed(1);
            float hearts = chicken.love;
            Feed();
            Assert.True(chicken.hasLoveToCollect);
            AnimalPlay.ClosePopups();
            Device.Tap(AnimalPlay.CloudOver(chicken, typeof(Love)));
            HostScene.Wait(1);
            Assert.False(chicken.hasLoveToCollect);
            Assert.True(chicken.love > hearts);
        }
        Assert.True(love.IsRewardActive());
        Type chest = love.GetRewardType();
        Assert.NotNull(chest);

        AnimalPlay.Tap("FarmLoveIndicator/BadgedButton");
        Assert.True(Panel.IsShowing<AnimalsPanel>());
        AnimalPlay.Tap("RewardActivePanel/ClaimButton");
        Assert.False(love.IsRewardActive());
        Assert.True(GameController.home.HasTreasureChest(chest));
        AnimalPlay.ClosePopups();
    }
}

/// <summary>
/// Pets: a dog chosen from the pet patron's quest, cared for with what the pet shops
/// sell, played with, and called to its house.
/// </summary>
public class PetTests : IClassFixture<PetTests.Farm>
{
    /// <summary>
    /// A farm at level 12: the businessman's truck quest done, so the pet patron comes with his
    /// quest, and the player chose a dog in his panel.
    /// </summary>
    public class Farm : SharedFarm
    {
        public readonly int patronLoveBefore;
        public readonly Quest choiceQuest, nextQuest;

        public Farm()
        {
            AnimalPlay.Start(dataPath, printed, 7000);
            HostScene.Handle("coinmaster");
            HostScene.Handle("gemmaster");

            // A truck order sent finishes the businessman's quest; its reward is claimed at his car.
            OrderSlot slot = GameController.ordersBoard.GetOrderSlots().First(s => s.isTruckSlot && s.order != null);
            foreach (ProductCount p in slot.order.products)
                if (Storage.GetCount(p.type) < p.count) HostScene.Handle("collect " + p.type.Name + " " + (p.count - Storage.GetCount(p.type)));
            AnimalPlay.Tap("Buildings/OrdersBoard");
            AnimalPlay.Tap("OrdersPanel/Order" + slot.index);
            AnimalPlay.Tap("OrderInfoPanel/Buttons/DeliverTruck");
            AnimalPlay.ClosePopups();
            AnimalPlay.Tap("Visitors/VisitorBusinessman");
            AnimalPlay.Tap("DailyQuestPanel/Wrapper/Buttons/ClaimRewardButton");
            AnimalPlay.ClosePopups();

            // The pet patron comes; his first tap tells what he wants, the next opens his pets.
            Quest quest = GameController.dailyQuests.quests.First(q => q.categoryName == "PetPatron");
            Assert.Equal(GameEvent.Type.PET_CHOSEN, quest.tasks[0].action);
            FarmVisitor patron = GameController.instance.persons["PetPatron"].vehicle;
            AnimalPlay.WaitUntil(() => quest.started && !patron.engineOn, 120);
            AnimalPlay.Tap("Visitors/VisitorPetPatron");
            AnimalPlay.ClosePopups();
            AnimalPlay.Tap("Visitors/VisitorPetPatron");
            Assert.True(Panel.IsShowing<PetSelectionPanel>());
            patronLoveBefore = GameController.instance.persons["PetPatron"].love;
            choiceQuest = quest;
            AnimalPlay.Tap("PetSelectionPanel/Wrapper/Dog");
            AnimalPlay.Tap("PetSelectionPanel/Wrapper/Buttons/ClaimRewardButton");
            HostScene.Wait(2);
            nextQuest = GameController.dailyQuests.quests.FirstOrDefault(q => q.categoryName == "PetPatron");
            AnimalPlay.ClosePopups();
        }
    }

    readonly Farm _farm;

    public PetTests(Farm farm)
    {
        _farm = farm;
        AnimalPlay.ClosePopups();
    }

    static Dog dog { get { return GameController.pets.OfType<Dog>().First(); } }

    // The pet shop of a house in the town, and one of its rows bought.
    static void BuyInPetShop(string house, Type product)
    {
        AnimalPlay.Tap("City/Buildings/" + house);
        Assert.True(Panel.IsShowing<PetShopPanel>());
        ListItem row = Panel.current.GetComponentsInChildren<ListItem>().First(li => li.tagObject.GetType() == product);
        Device.Tap(row.transform.Find("Description").gameObject);
        HostScene.Wait(1);
        AnimalPlay.ClosePopups();
    }

    // The dog's panel; a sleeping dog is woken by the first tap.
    static void OpenDog()
    {
        AnimalPlay.Tap(dog);
        if (!Panel.IsShowing<PetInfoPanel>()) AnimalPlay.Tap(dog);
        Assert.True(Panel.IsShowing<PetInfoPanel>());
    }

    [Fact]
    public void ADogChosenFromThePetPatronsQuestComesToTheFarmAndHisNextQuestFollows()
    {
        Assert.Equal(1, GameController.pets.Count);
        Assert.IsType<Dog>(GameController.pets[0]);
        Assert.Same(GameController.map.transform, dog.transform.parent);
        Assert.Equal(_farm.patronLoveBefore + 1, GameController.instance.persons["PetPatron"].love);
        Assert.DoesNotContain(_farm.choiceQuest, GameController.dailyQuests.quests);
        Assert.NotNull(_farm.nextQuest);
        Assert.Equal(GameEvent.Type.TREASURE_CHEST_COLLECTED, _farm.nextQuest.tasks[0].action);
    }

    [Fact]
    public void ThePetPatronAndTheHipsterSellTheirItemsForCoins()
    {
        foreach (var sale in new[] { Tuple.Create("PetPatronHouse", typeof(PetCrisps)), Tuple.Create("HipsterHouse", typeof(Dynamite)) })
        {
            int coins = GameController.store.coins, count = Storage.GetCount(sale.Item2);
            BuyInPetShop(sale.Item1, sale.Item2);
            Assert.Equal(coins - Product.GetSellPrice(sale.Item2), GameController.store.coins);
            Assert.Equal(count + 1, Storage.GetCount(sale.Item2));
        }
    }

    [Fact]
    public void FeedingHealingAndEnergisingRaiseTheDogsNeedsAndMedicineCuresAVirus()
    {
        BuyInPetShop("PetPatronHouse", typeof(PetCrisps));
        BuyInPetShop("PetPatronHouse", typeof(HealthSirup));
        BuyInPetShop("PetPatronHouse", typeof(EnergyDrink));
        // The disease's first cycle, 10 s after it starts, infects a healthy pet: the farm's dog.
        var disease = new GameObject("DiseaseController").AddComponent<DiseaseController>();
        AnimalPlay.WaitUntil(() => dog.IsInfected(), 12);
        UnityEngine.Object.Destroy(disease.gameObject);
        Assert.True(dog.IsInfected());
        AnimalState state = dog.state;
        Assert.True(state.fed < 1 && state.health < 1);

        foreach (var care in new[] {
            Tuple.Create("FeedStatus", (Product)new PetCrisps(), (Func<float>)(() => state.fed)),
            Tuple.Create("HealthStatus", (Product)new HealthSirup(), (Func<float>)(() => state.health)),
            Tuple.Create("EnergyStatus", (Product)new EnergyDrink(), (Func<float>)(() => state.energy)) })
        {
            float before = care.Item3();
            int stored = Storage.GetCount(care.Item2.GetType());
            OpenDog();
            AnimalPlay.Tap("PetPanelContent/" + care.Item1);
            ListItem item = Panel.current.GetComponentsInChildren<ListItem>().First(li => li.tagObject.GetType() == care.Item2.GetType());
            Device.Drag(item.gameObject, dog.gameObject);
            HostScene.Wait(1);
            Assert.Equal(stored - 1, Storage.GetCount(care.Item2.GetType()));
            Assert.Equal(Mathf.Min(1f, before + care.Item2.GetPoints() / 100f), care.Item3(), 2);
            AnimalPlay.ClosePopups();
        }
        Assert.False(dog.IsInfected());
    }

    // The stroking the game has: the dog tapped while its panel holds it is petted.
    [Fact]
    public void TheDogTappedWhileItsPanelIsOpenIsPetted()
    {
        OpenDog();
        Animator animator = dog.GetComponentsInChildren<Animator>().Single(a => a.GetBool("IsFocused"));
        animator.ResetTrigger("Petting");
        AnimalPlay.Tap(dog);
        Assert.True(animator.GetBool("Petting"));
        Assert.True(Panel.IsShowing<PetInfoPanel>());
        AnimalPlay.ClosePopups();
    }

    [Fact]
    public void ThrownStickIsFetchedAndPlayingRaisesTheDogsFun()
    {
        while (!new Stick().IsUnlocked())
        {
            HostScene.Handle("collect Stick 1");
            AnimalPlay.ClosePopups();
        }
        float fun = dog.state.fun;
        Assert.True(fun < 1);

        OpenDog();
        AnimalPlay.Tap("PetPanelContent/FunStatus");
        ListItem stick = Panel.current.GetComponentsInChildren<ListItem>().First(li => li.tagObject is Stick);
        Device.Drag(stick.gameObject, dog.gameObject, new Vector3(8, 0, 0));
        // The stick lands beside the dog while the dog walks off and jumps: once the jump is over,
        // the dog runs to where the stick lies.
        AnimalPlay.WaitUntil(() => dog.toyController != null && dog.toyController.state == ToyController.State.THROWN, 10);
        dog.movement.MoveToTarget(dog.transform.position + new Vector3(-10, 0, 0));
        dog.movement.Jump(dog.transform.position + new Vector3(-11, 0, 0), null);
        AnimalPlay.WaitUntil(() => !dog.movement.isJumping, 15);
        AnimalPlay.WaitUntil(() => dog.toyController.state == ToyController.State.PLAYING, 10);
        Assert.True(dog.playing);
        // When play is over the dog asks for attention; the player taps it and gets the fun.
        AnimalPlay.WaitUntil(() => dog.toyController.state == ToyController.State.ATTENTION, new Stick().GetPlayTime() + 2);
        Assert.Equal(ToyController.State.ATTENTION, dog.toyController.state);
        int points = dog.toyController.pointsScored;
        Assert.True(points > 0);
        AnimalPlay.Tap(dog);
        Assert.Equal(Mathf.Min(1f, fun + points / 100f), dog.state.fun, 2);
        AnimalPlay.ClosePopups();
    }

    [Fact]
    public void ADogHouseBoughtInTheShopCallsTheDogToIt()
    {
        DogHouse house = UnityEngine.Object.FindObjectOfType<DogHouse1>();
        if (house == null)
        {
            int coins = GameController.store.coins;
            AnimalPlay.Tap("Canvas3D/HUD/ButtonShop");
            AnimalPlay.TapTab("ShopPanel", "Decorations");
            AnimalPlay.TapTab("CategoryPanel", "PetHouses");
            Device.Drag(AnimalPlay.ShopRow(typeof(DogHouse1)), GameObject.Find("CameraSpots/Spot5"));
            HostScene.Wait(2);
            AnimalPlay.ClosePopups();
            house = UnityEngine.Object.FindObjectOfType<DogHouse1>();
            Assert.NotNull(house);
            Assert.Equal(coins - Decoration.GetParameter<int>(typeof(DogHouse1), Params.PRICE), GameController.store.coins);
        }
        Vector3 front = house.transform.position + house.transform.forward * house.GetBounds().extents.z;
        Assert.True(Vector3.Distance(dog.transform.position, front) > 2f);

        AnimalPlay.Tap(house);
        Assert.True(Panel.IsShowing<PetHouseInfoPanel>());
        Device.Drag(Device.Find("IconicItem#1"), house.gameObject);
        AnimalPlay.WaitUntil(() => Vector3.Distance(dog.transform.position, front) < 0.5f, 20);
        Assert.True(Vector3.Distance(dog.transform.position, front) < 0.5f);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Fields, fruit trees, the well and the beehive on a farm the host started, played with
/// taps and drags on the game's own objects and panels and lines typed into its console. Each test
/// works on its own buildings and places; game time passes through the console's time command.
/// </summary>
public class CropTests : IClassFixture<CropTests.Farm>
{
    /// <summary>
    /// A new farm started once for the class, raised to level 22 and given coins with the
    /// console's cheats.
    /// </summary>
    public class Farm : SharedFarm
    {
        public Farm()
        {
            Directory.CreateDirectory(dataPath);
            Events.Reset();
            HostScene.Print = printed.Add;
            HostScene.Setup(dataPath);
            HostScene.Build();
            if (!HostScene.RunUntilLoaded(HostScene.MaxLoadFrames) || !HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds))
                throw new InvalidOperationException(string.Join("\n", printed));
            for (int i = 0; i < 10 && GameController.farmLevel < 22; i++)
            {
                HostScene.Submit("expmaster");
                // The bar fills level after level; each level-up shows its panels.
                for (int level = -1, still = 0; still < 3; still = GameController.farmLevel == level ? still + 1 : 0)
                {
                    level = GameController.farmLevel;
                    HostScene.Wait(1);
                    Close();
                }
            }
            HostScene.Submit("coinmaster");
        }
    }

    readonly Farm _farm;

    public CropTests(Farm farm)
    {
        _farm = farm;
        Close();
    }

    // The player closes what the game shows on its own (level-ups, hints, a new day).
    static void Close()
    {
        for (int i = 0; i < 10 && Panel.current != null && Panel.current.IsVisible(); i++)
        {
            Panel.current.Dismiss();
            HostScene.Wait(1);
        }
    }

    string Do(string line)
    {
        _farm.printed.Clear();
        HostScene.Handle(line);
        return string.Join("\n", _farm.printed);
    }

    // Game time runs on the clock the console's time command shifts (the offset is subtracted).
    static void Later(double seconds)
    {
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - (long)Math.Ceiling(seconds)));
        HostScene.Wait(1);
        Close();
    }

    // An object by its path; "#n" picks one of several objects with the same path.
    static string PathTo(Component c)
    {
        string path = HostScene.PathOf(c.transform);
        List<Transform> same = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && HostScene.PathOf(t) == path).OrderBy(t => t.GetSiblingIndex()).ToList();
        return same.Count == 1 ? path : path + "#" + (same.IndexOf(c.transform) + 1);
    }

    // The player looks at the place first: the camera is wherever the game last took it.
    static void LookAt(Vector3 place)
    {
        CameraController.instance.FocusOnTarget(place);
        HostScene.Wait(2);
    }

    // Opens the shop on the buildings and drags the row of T onto the ground at the named spot.
    T Buy<T>(string spot) where T : Building
    {
        LookAt(GameObject.Find(spot).transform.position);
        for (int i = 0; i < 3 && !(Panel.current is ShopPanel && Panel.current.IsVisible()); i++)
        {
            Close();
            Do(":tap ButtonShop");
            HostScene.Wait(1);
        }
        Do(":tap ShopPanel/Tabs/Buildings");
        HostScene.Wait(1);
        List<ListItem> rows = Panel.current.GetComponentsInChildren<ListItem>().ToList();
        int row = rows.FindIndex(r => ((ShopItem)r.tagObject).type == typeof(T)) + 1;
        List<T> before = GameController.buildings.OfType<T>().ToList();
        Assert.Contains("dragged", Do(":drag ShopItem#" + row + " " + spot));
        HostScene.Wait(2);
        Close();
        return GameController.buildings.OfType<T>().Except(before).Single();
    }

    // Taps the object and drags the n-th action of the panel it opens onto target (the object).
    void Act(MapObject o, int action, Component target = null)
    {
        Close();
        LookAt(o.transform.position);
        Do(":tap " + PathTo(o));
        HostScene.Wait(1);
        Do(":drag IconicItem#" + action + " " + PathTo(target ?? o));
        HostScene.Wait(2);
    }

    List<ListItem> Actions(MapObject o)
    {
        Close();
        LookAt(o.transform.position);
        Do(":tap " + PathTo(o));
        HostScene.Wait(1);
        return Panel.current.GetComponentsInChildren<ListItem>(true).ToList();
    }

    static bool Toasted(string key)
    {
        return UnityEngine.Object.FindObjectsOfType<ToastMessage>()
            .Any(t => t.GetComponentsInChildren<UnityEngine.UI.Text>().Any(x => x.text == Utils.GetLocalized(key)));
    }

    static int Experience { get { return GameController.farmLevelController.totalExperience; } }

    [Fact]
    public void FieldIsBoughtPlowedSownGrownAndHarvestedIntoTheSilo()
    {
        int coins = GameController.store.coins, price = Shop.GetPrice(typeof(Field)).count;
        Field field = Buy<Field>("CameraSpots/Spot1");
        Assert.Equal(coins - price, GameController.store.coins);
        Later(field.GetConstructionTime() + 1);
        Assert.True(field.IsUnplowed());

        Act(field, 1);
        Assert.True(field.IsReadyForSeed());

        // The first recipe the field offers is wheat, sown from one wheat of the silo.
        Recipe wheat = RecipesManager.GetRecipe(typeof(Wheat));
        int seeds = Storage.GetCount(typeof(Wheat));
        Act(field, 1);
        Assert.True(field.productionController.IsInProduction());
        Assert.Equal(seeds - 1, Storage.GetCount(typeof(Wheat)));

        Later(field.productionController.GetSecondsLeft() + 1);
        Assert.True(field.productionController.IsProductReady());
        int exp = Experience;
        Act(field, 1);
        HostScene.Wait(2);
        Assert.Equal(seeds - 1 + wheat.product.count, Storage.GetCount(typeof(Wheat)));
        Assert.Equal(exp + wheat.reward.items[1].count, Experience);
        Assert.True(field.IsUnplowed());
    }

    [Fact]
    public void SowingWithoutSeedsAndHarvestingUnripeCropsAreRefused()
    {
        Field first = Buy<Field>("CameraSpots/Spot2"), second = Buy<Field>("CameraSpots/Spot3");
        Later(first.GetConstructionTime() + 1);
        Act(first, 1);
        Assert.True(first.IsReadyForSeed());
        Act(second, 1);

        // With no corn in the silo and none growing, a sowing gets one seed, so corn never runs out.
        Storage.Remove(typeof(Corn), Storage.GetCount(typeof(Corn)));
        int corn = Actions(first).FindIndex(r => ((Recipe)r.tagObject).product.type == typeof(Corn)) + 1;
        Act(first, corn);
        Assert.True(first.productionController.IsBusyWith(typeof(Corn)));
        Assert.Equal(0, Storage.GetCount(typeof(Corn)));

        // With corn growing on the first field, sowing corn on the second asks for gems instead and
        // sows nothing.
        int gems = GameController.store.gems;
        Act(second, corn);
        Assert.True(Panel.IsShowing<AlertDialog>());
        Assert.True(second.IsReadyForSeed());
        Assert.Equal(gems, GameController.store.gems);

        // An unripe field offers no harvest, and a hit on its crop collects nothing.
        Assert.DoesNotContain("action_collect_plant", Actions(first).Select(i => i.tagObject));
        first.model.GetComponent<Crop>().OnHit();
        Assert.True(first.productionController.IsInProduction());
        Assert.Equal(0, Storage.GetCount(typeof(Corn)));
    }

    [Fact]
    public void TheRepairedWellFillsAndGivesWaterUntilItIsEmpty()
    {
        Well well = GameController.well;
        int coins = GameController.store.coins;
        Close();
        Do(":tap " + PathTo(well));
        HostScene.Wait(1);
        Assert.True(Panel.IsShowing<UpcomingFeaturePanel>());
        Do(":tap UpcomingFeaturePanel/Wrapper/ValueButton");
        HostScene.Wait(1);
        Assert.Equal(coins - Building.GetParameter<int>(typeof(Well), Params.PRICE), GameController.store.coins);
        Later(well.GetConstructionTime() + 1);
        // Built, it waits in its gift box until the player opens it.
        Do(":tap " + PathTo(well));
        HostScene.Wait(4);
        Assert.True(well.IsRepaired());

        Later(RecipesManager.GetRecipe(typeof(Water)).productionTime + 1);
        Assert.True(well.fill > 0);
        int water = Storage.GetCount(typeof(Water)), fill = well.fill;
        Act(well, 1);
        Assert.Equal(water + 1, Storage.GetCount(typeof(Water)));
        Assert.Equal(fill - 1, well.fill);

        // Emptied, it tells the player so and gives nothing.
        for (int i = 0; i < well.capacity && well.fill > 0; i++) Act(well, 1);
        water = Storage.GetCount(typeof(Water));
        Act(well, 1);
        Assert.True(Toasted("Panel.Well.NoWater"));
        Assert.Equal(water, Storage.GetCount(typeof(Water)));
    }

    [Fact]
    public void AnAppleTreeIsWateredGrowsItsApplesAndTheyAreCollected()
    {
        AppleTree tree = Buy<AppleTree>("CameraSpots/Spot5");
        Later(tree.GetConstructionTime() + 1);
        Do(":tap " + PathTo(tree));
        HostScene.Wait(4);
        Close();

        // Watering starts the apples; it takes one water of the barn.
        Assert.Contains("Water", HostScene.Submit("collect Water 1"));
        int water = Storage.GetCount(typeof(Water));
        Act(tree, 1);
        Assert.True(tree.productionController.IsInProduction());
        Assert.Equal(water - 1, Storage.GetCount(typeof(Water)));

        Later(tree.productionController.GetSecondsLeft() + 1);
        HostScene.Wait(2);
        List<Crop> apples = tree.GetComponentsInChildren<Crop>().Where(c => c.building == tree && c.GetComponent<Rigidbody>() != null).ToList();
        Assert.True(3 == apples.Count, string.Join("\n", tree.GetComponentsInChildren<Transform>(true).Select(t => HostScene.PathOf(t) + " " + t.gameObject.activeSelf + " " + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name)))));

        // The basket swept over each apple picks it.
        Recipe apple = RecipesManager.GetRecipe(typeof(Apple));
        int stock = Storage.GetCount(typeof(Apple)), exp = Experience;
        foreach (Crop c in apples) Act(tree, 1, c);
        HostScene.Wait(3);
        Assert.Equal(stock + 3 * apple.product.count, Storage.GetCount(typeof(Apple)));
        Assert.Equal(exp + 3 * apple.reward.items[1].count, Experience);
        Assert.True(tree.productionController.IsIdle());
    }

    [Fact]
    public void TheShopOffersNoBeehiveBeesOrNectarSources()
    {
        // The beehive's classes are there, but this version's shop lists none of its parts.
        Assert.True(GameController.farmLevel >= Building.GetParameter<int>(typeof(Beehive), Params.MIN_FARM_LEVEL));
        List<Type> offered = Shop.GetProducts(typeof(MapObject)).Select(i => i.type).ToList();
        Assert.Contains(typeof(AppleTree), offered);
        Assert.DoesNotContain(typeof(Beehive), offered);
        Assert.DoesNotContain(typeof(Bee), offered);
        Assert.DoesNotContain(typeof(NectarSource), offered);
    }
}

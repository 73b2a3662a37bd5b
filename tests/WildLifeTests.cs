using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The wild life: animals spawned as the game's time passes, the pet patron's rabbits and
/// the treasure a bird drops, on a farm the host started at level 5.
/// </summary>
public class WildLifeTests : IClassFixture<WildLifeTests.Farm>
{
    public class Farm : SharedFarm
    {
        public Farm()
        {
            // The same rolls each run, among them which birds carry a treasure.
            Random.InitState(28);
            OrdersPlay.Start(dataPath, printed, 300);
        }
    }

    public WildLifeTests(Farm farm)
    {
        OrdersPlay.ClosePopups();
    }

    static T[] Live<T>() where T : WildAnimal
    {
        return Object.FindObjectsOfType<T>().Where(a => a.gameObject.activeInHierarchy).ToArray();
    }

    [Fact]
    public void WildAnimalsAppearAsTheGameTimePasses()
    {
        HostScene.Wait(30);
        Assert.NotEmpty(Live<Bird>());
        Assert.NotEmpty(Live<Butterfly>());
        // Those of the ground come out at their spawn points, out of the player's view.
        Assert.Contains(Live<Fox>(), a => HostScene.PathOf(a.transform).StartsWith("WildLifeController/Foxes/"));
        Assert.Contains(Live<Rabbit>(), a => HostScene.PathOf(a.transform).StartsWith("WildLifeController/Rabbits/"));
    }

    [Fact]
    public void ThePetPatronHomeFromAFoodQuestLetsRabbitsOutAtHisHouse()
    {
        Transform points = GameObject.Find("City/Buildings/PetPatronHouse/housePetPatroneA/SpawnPoints").transform;
        Quest quest = Quests.CreateTestQuest("PetPatron", "ITEM_SOLD_TO_PETPATRON", typeof(Bacon), 3);
        // What his car tells when it gets home from the quest.
        Events.Trigger(GameEvent.Type.VISITOR_AT_HOME, quest);
        HostScene.Wait(1);

        // Two to five, one a point of the house.
        Rabbit[] rabbits = points.GetComponentsInChildren<Rabbit>();
        Assert.InRange(rabbits.Length, 2, 5);
        Assert.Equal(rabbits.Length, rabbits.Select(r => r.transform.parent).Distinct().Count());
    }

    [Fact]
    public void ATappedBirdDropsItsTreasureWhoseRewardIsCollectedWhereItLands()
    {
        int collected = 0;
        Events.Register(e => collected++, GameEvent.Type.BIRD_TREASURE_COLLECTED);
        Bird bird = null;
        // A bird with a treasure, over the farm's ground.
        for (int i = 0; i < 300 && bird == null; i++)
        {
            HostScene.Wait(1);
            bird = Live<Bird>().FirstOrDefault(b => b.bonusItem != null && Mathf.Abs(b.transform.position.x) < 35 && Mathf.Abs(b.transform.position.z) < 35);
        }
        Assert.NotNull(bird);
        WildAnimalTreasure treasure = bird.bonusItem;
        ProductCount reward = treasure.reward.items.Single();
        int coins = GameController.store.coins, experience = GameController.farmLevelController.totalExperience;

        Device.Tap(bird.gameObject);
        HostScene.Wait(3);

        Assert.Null(bird.bonusItem);
        Assert.Equal(1, collected);
        if (reward.type == typeof(Coins)) Assert.Equal(coins + reward.count, GameController.store.coins);
        else Assert.Equal(experience + reward.count, GameController.farmLevelController.totalExperience);
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Visitor quests, achievements, level-ups, daily duties, the daily chest, treasure
/// chests and cards, played on a farm the host starts, with taps on the game's own objects and
/// panels and lines typed into its console.
/// </summary>
public class QuestsAndRewardsTests : GameWorld
{
    const string QuestPanelPath = "Canvas/Prefabs/UI/DailyQuests/DailyQuestPanel";
    const string DiaryPages = "Canvas3D/Prefabs/UI/FarmersDiary/FarmersDiaryPanel/Book/Prefabs/UI/Sheet/Content/Prefabs/UI/FarmersDiary/";

    public QuestsAndRewardsTests()
    {
        Application.logMessageReceived += OnLog;
    }

    // The clock the console's time command shifted is put back.
    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        TimeSync.DEBUG_OFFSET = 0;
        base.Dispose();
    }

    void OnLog(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) printed.Add(message + "\n" + stackTrace);
    }

    string Log
    {
        get { return string.Join("\n", printed.Skip(System.Math.Max(0, printed.Count - 30))); }
    }

    void StartFarm()
    {
        StartGame();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds), string.Join("\n", printed));
    }

    static void Play(string line)
    {
        HostScene.Handle(line);
    }

    static string Shown
    {
        get { return Panel.current != null && Panel.current.IsVisible() ? HostScene.PathOf(Panel.current.transform) : null; }
    }

    // The popups a player reads and taps away: the tutorial's instructions, level-up panels, hints,
    // the offline alert, a new day, and the short-lived notifications.
    static void ClosePopups()
    {
        for (int i = 0; i < 30 && Shown != null; i++)
        {
            if (Panel.IsShowing<InstructionPopup>() || Panel.IsShowing<QuestInstructionPopup>()) Play(":tap " + Shown + "/Button");
            else if (Panel.IsShowing<NewFarmLevelPanel>()) Play(":tap " + Shown + "/ClaimAllButton");
            else if (Panel.IsShowing<HintsPanel>()) Play(":tap " + Shown + "/Wrapper/ClaimButton");
            else if (Panel.IsShowing<AlertDialog>()) Play(":tap " + Shown + "/Wrapper/ConfirmButton");
            else if (Panel.IsShowing<NewDayPanel>()) { HostScene.Wait(2); Play(":tap " + Shown + "/Wrapper/CloseButton"); }
            else if (Panel.IsShowing<NotificationPanel>()) HostScene.Wait(3f);
            else return;
            HostScene.Wait(0.5f);
        }
    }

    static void WaitUntil(System.Func<bool> condition, float seconds = 10)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.5f) HostScene.Wait(0.5f);
    }

    static void RepairRuin(string building)
    {
        for (int i = 0; i < 5 && !Panel.IsShowing<AbandonedBuildingPanel>(); i++)
        {
            ClosePopups();
            Play(":tap Buildings/" + building);
            HostScene.Wait(0.5f);
        }
        Play(":drag IconicItem Buildings/" + building);
        HostScene.Wait(1.5f);
    }

    // The tutorial visitor's first quest: repair the three ruins, then claim it from the HUD.
    static void PlayFirstTutorialQuest()
    {
        RepairRuin("Home");
        RepairRuin("Silo");
        RepairRuin("Barn");
        ClosePopups();
        Play(":tap Canvas3D/HUD/QuestButtons/QuestButton0");
        HostScene.Wait(1);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/ClaimRewardButton");
        WaitUntil(() => GameController.farmLevel == 1);
        ClosePopups();
    }

    // Experience from the console, one level at a time, each level-up panel tapped away.
    static void ReachLevel(int level)
    {
        while (GameController.farmLevel < level)
        {
            FarmLevelController flc = GameController.farmLevelController;
            HostScene.Submit("expmaster " + (flc.experienceForNextLevel - flc.experience));
            HostScene.Wait(2);
            ClosePopups();
        }
    }

    // A farm past the scripted visitor chains, at level 4, with a full silo and barn: visitors
    // then only come to buy goods (from level 4 on, as the QuestTemplates sheet says).
    void StartFarmWithABuyingVisitor()
    {
        StartFarm();
        QuestsGenerator generator = GameController.dailyQuests.generator;
        generator.usedPriorityQuests.AddRange(generator.priorityQuests.Select(p => p.groupId).Where(id => id != 1));
        HostScene.Submit("collect Wheat 45");
        HostScene.Submit("collect Egg 45");
        PlayFirstTutorialQuest();
        ReachLevel(4);
        HostScene.Wait(10);
        ClosePopups();
    }

    [Fact]
    public void NewFarmTutorialQuestIsPlayedOnTheRuinsAndItsRewardRaisesTheLevel()
    {
        StartFarm();
        Quest tutorial = GameController.dailyQuests.quests.Single();
        Assert.True(tutorial.isTutorial && tutorial.started);
        Assert.All(tutorial.tasks, t => Assert.Equal(GameEvent.Type.REPAIR_ABANDONED_BUILDING, t.action));

        RepairRuin("Home");
        RepairRuin("Silo");
        RepairRuin("Barn");
        Assert.True(tutorial.IsCompleted());
        ClosePopups();
        Play(":tap Canvas3D/HUD/QuestButtons/QuestButton0");
        HostScene.Wait(1);
        Assert.True(Panel.IsShowing<QuestPanel>());
        Assert.False(Panel.current.transform.Find("Wrapper/Buttons/DismissQuestButton").gameObject.activeSelf);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/ClaimRewardButton");
        WaitUntil(() => GameController.farmLevel == 1);

        // Quests sheet: 50 coins and 3 experience, which is level 0's whole bar; LevelRewards
        // row 1 adds 20 coins and 6 wheat.
        Assert.Equal(1, GameController.farmLevel);
        Assert.Equal(500 + 50 + 20, GameController.store.coins);
        Assert.Equal(6, Storage.GetCount(typeof(Wheat)));
        Quest next = GameController.dailyQuests.quests.Single();
        Assert.True(next.isTutorial && next.started);
        Assert.Equal(GameEvent.Type.SEED, next.tasks[0].action);
        Assert.Equal(typeof(Wheat), next.tasks[0].type);
    }

    [Fact]
    public void VisitorArrivesToBuyGoodsAndPaysForThemWhenTheyAreSold()
    {
        StartFarmWithABuyingVisitor();
        Quest quest = GameController.dailyQuests.quests.Single();
        Assert.True(quest.isTradingQuest && quest.started);
        Assert.NotNull(GameController.parking.GetParkingSlot(quest.categoryName).visitor);
        Task task = quest.tasks[0];
        int stock = Storage.GetCount(task.type), coins = GameController.store.coins;
        int reward = quest.reward.items.Single(i => i.type == typeof(Coins)).count;
        // The tutorial's visitor may be the same person, with a love point already.
        int love = GameController.instance.persons[quest.categoryName].love;

        Play(":tap City/Visitors/Visitor" + quest.categoryName);
        HostScene.Wait(1);
        Assert.True(Panel.IsShowing<QuestPanel>());
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/ClaimRewardButton");
        HostScene.Wait(2);

        Assert.Equal(stock - task.target, Storage.GetCount(task.type));
        Assert.Equal(coins + reward, GameController.store.coins);
        Assert.Equal(love + 1, GameController.instance.persons[quest.categoryName].love);
        Assert.DoesNotContain(quest, GameController.dailyQuests.quests);
        Assert.True(GameController.parking.GetParkingSlot(quest.categoryName).visitor == null);
    }

    [Fact]
    public void VisitorQuestShortOfGoodsSendsThePlayerForThemAndSkippingItTakesASecondTap()
    {
        StartFarmWithABuyingVisitor();
        Quest quest = GameController.dailyQuests.quests.Single();
        Task task = quest.tasks[0];
        int coins = GameController.store.coins;

        // Short of goods the quest is not done: its button reads Go and sends the player to where
        // the goods come from, and nothing is sold.
        Storage.Remove(task.type, Storage.GetCount(task.type) - task.target + 1);
        Assert.False(quest.IsCompleted());
        Play(":tap City/Visitors/Visitor" + quest.categoryName);
        HostScene.Wait(1);
        Assert.Equal("UI.Go", Panel.current.transform.Find("Wrapper/Buttons/ClaimRewardButton").GetComponentInChildren<UnityEngine.UI.Text>().text);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/ClaimRewardButton");
        HostScene.Wait(1);
        Assert.False(Panel.IsShowing<QuestPanel>(), Log);
        Assert.Equal(task.target - 1, Storage.GetCount(task.type));
        Assert.Equal(coins, GameController.store.coins);
        if (Shown != null) Panel.current.Dismiss();
        HostScene.Wait(1);

        // One tap on Skip only asks for another; the second sends the visitor away, and the next
        // one comes after the longer delay of a skipped quest.
        Play(":tap City/Visitors/Visitor" + quest.categoryName);
        HostScene.Wait(1);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/DismissQuestButton");
        HostScene.Wait(0.5f);
        Assert.Contains(quest, GameController.dailyQuests.quests);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/DismissQuestButton");
        HostScene.Wait(1);
        Assert.DoesNotContain(quest, GameController.dailyQuests.quests);
        Assert.True(GameController.parking.GetParkingSlot(quest.categoryName).visitor == null);
        Quest next = GameController.dailyQuests.quests.Single();
        Assert.False(next.started);
        Assert.True(next.secondsToStart > 299 * 60);
    }

    [Fact]
    public void AchievementsCountGameEventsAndATierFilledByCompachIsClaimedInTheHome()
    {
        StartFarm();
        AchievementGroup visitors = Achievements.list.Single(g => g.groupId == "Quests.Visitors");
        AchievementGroup crops = Achievements.list.Single(g => g.groupId == "Production.Crops");
        // The finished tutorial quest counts for the visitors group; the collected wheat of the
        // level-up reward for the crops group.
        PlayFirstTutorialQuest();
        Assert.Equal(1, visitors.current.counter);
        Assert.Equal(6, crops.current.counter);
        Assert.False(crops.HasRewardToClaim());

        Assert.Equal("Achievement Production.Crops completed", HostScene.Submit("compach Production.Crops").Split('\n').Last());
        Assert.True(crops.HasRewardToClaim());
        HostScene.Wait(1);
        ClosePopups();
        int gems = GameController.store.gems, exp = GameController.farmLevelController.experience;
        Play(":tap Buildings/Home");
        HostScene.Wait(1);
        Assert.True(Panel.IsShowing<HomePanel>(), Log);
        Play(":tap AchievementItem/ClaimRewardButton");
        HostScene.Wait(3);

        // Achievements sheet, Production.Crops.1: 5 gems and 20 experience, which fills level 1's
        // bar of 10 and brings LevelRewards row 2 with one more gem; the next tier follows.
        Assert.Equal(2, GameController.farmLevel);
        Assert.Equal(exp + 20 - 10, GameController.farmLevelController.experience);
        Assert.Equal(gems + 5 + 1, GameController.store.gems);
        Assert.Equal(2, crops.currentLevel);
        Assert.Equal(1000, crops.current.target);
        Assert.False(crops.HasRewardToClaim());
    }

    [Fact]
    public void ExperienceRaisesTheLevelWhosePanelHandsOutTheRewardsAndUnlocksOfTheData()
    {
        StartFarm();
        HostScene.Submit("expmaster 3");
        WaitUntil(() => Panel.IsShowing<NewFarmLevelPanel>());

        // LevelRewards row 1: 20 coins, 1 gem and 6 wheat; a henhouse, a windmill and three
        // fields may be built.
        Assert.Equal(1, GameController.farmLevel);
        Assert.Equal(520, GameController.store.coins);
        Assert.Equal(21, GameController.store.gems);
        Assert.Equal(6, Storage.GetCount(typeof(Wheat)));
        Assert.Equal(1, InstancesLimitManager.GetInstancesLimitFor(typeof(Henhouse)));
        Assert.Equal(3, InstancesLimitManager.GetInstancesLimitFor(typeof(Field)));
        // Taps on the panel take the shown items one by one until it closes.
        string panel = Shown;
        for (int i = 0; i < 20 && Panel.IsShowing<NewFarmLevelPanel>(); i++)
        {
            Play(":tap " + panel);
            HostScene.Wait(0.6f);
        }
        Assert.False(Panel.IsShowing<NewFarmLevelPanel>());
        Assert.Equal("1", UIController.hud.farmLevelIndicator.Find("FarmLevel/LevelText").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void DutiesOfTheDayCountGameEventsAndTheirRewardIsTakenFromTheDiary()
    {
        StartFarm();
        DutyController duties = GameController.dutyController;
        ReachLevel(DutyController.MIN_LEVEL - 1);
        Assert.Empty(duties.todaysDuties);
        ReachLevel(DutyController.MIN_LEVEL);
        // The first day's fixed list: five duties, one reward each.
        Assert.Equal(1, duties.gameDayNumber);
        Assert.Equal(5, duties.todaysDuties.Count);
        Duty experience = duties.todaysDuties.Single(d => d.template is ExperienceDuty);
        HostScene.Submit("expmaster 100");
        WaitUntil(() => experience.GetCounter() == 100);
        Assert.Equal(100, experience.GetCounter());

        HostScene.Submit("duties complete");
        HostScene.Wait(3);
        ClosePopups();
        Assert.Equal(1, duties.GetCompletedCount());
        Assert.True(duties.HasReward());
        Reward first = duties.rewards[0];
        int coins = GameController.store.coins;
        Play(":tap Canvas3D/HUD/ButtonFarmersDiary");
        HostScene.Wait(3);
        Assert.True(Panel.IsShowing<FarmersDiaryPanel>(), Log);
        Play(":tap " + DiaryPages + "FarmersDiaryDutiesPage/DailyRewardItem0");
        HostScene.Wait(1);

        Assert.Equal(coins + first.items.Single(i => i.type == typeof(Coins)).count, GameController.store.coins);
        Assert.False(duties.rewards[0].active);
        Assert.False(duties.HasReward());
        // The second reward waits for a second finished duty: its chest does not answer yet.
        Play(":tap " + DiaryPages + "FarmersDiaryDutiesPage/DailyRewardItem1");
        HostScene.Wait(1);
        Assert.True(duties.rewards[1].active);
    }

    [Fact]
    public void ANewDayBringsANewListAndItsDaytimeIsExtendedForGemsUpToSixteenHours()
    {
        StartFarm();
        DutyController duties = GameController.dutyController;
        ReachLevel(DutyController.MIN_LEVEL);
        WaitUntil(() => Panel.IsShowing<NewDayPanel>());
        ClosePopups();

        // The clock is set to a minute past eight in the morning (the console's offset, whole
        // seconds, is subtracted from the device time); skipping the day starts the next one a day
        // later, with a fresh list.
        System.DateTime now = Utils.CurrentTime();
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - (long)(now.Date.AddHours(8).AddMinutes(1) - now).TotalSeconds));
        HostScene.Wait(1);
        ClosePopups();
        int day = duties.gameDayNumber;
        List<Duty> list = duties.todaysDuties;
        HostScene.Submit("duties skipday");
        HostScene.Wait(3);
        ClosePopups();
        Assert.True(duties.gameDayNumber > day);
        Assert.NotSame(list, duties.todaysDuties);
        // Three basic duties and up to two additional ones.
        Assert.InRange(duties.todaysDuties.Count, 3, 5);
        Assert.All(duties.todaysDuties, d => Assert.Equal(0, d.GetCounter()));
        Assert.Equal(8, duties.daylightStartDate.Hour);

        // Each extra hour costs one gem more than the last, up to a 16-hour day; then the diary
        // no longer offers it.
        Play(":tap Canvas3D/HUD/ButtonFarmersDiary");
        HostScene.Wait(3);
        Assert.True(Panel.IsShowing<FarmersDiaryPanel>(), Log);
        string rush = DiaryPages + "FarmersDiaryWeatherPage/RushButton/Button";
        for (int hours = DutyController.DAYLIGHT_DURATION; hours < DutyController.MAX_DAYLIGHT_DURATION; hours++)
        {
            int gems = GameController.store.gems, price = duties.GetDaytimeExtendPrice();
            Assert.Equal(hours - DutyController.DAYLIGHT_DURATION + 1, price);
            Play(":tap " + rush);
            HostScene.Wait(1);
            Assert.Equal(hours + 1, (int)duties.daylightDuration.TotalHours);
            Assert.Equal(gems - price, GameController.store.gems);
        }
        Assert.False(duties.CanExtendDaytime());
        Assert.Null(Device.Find(rush));
    }

    [Fact]
    public void ANewDaySpawnsTheDailyChestWhichOpensInStepsAndPaysEachOne()
    {
        StartFarm();
        ReachLevel(DutyController.MIN_LEVEL);
        WaitUntil(() => Panel.IsShowing<NewDayPanel>());
        ClosePopups();
        // The first day's panel spawned the first chest of the cycle at the home.
        Assert.Equal(1, GameController.dailyRewards.currentRewardIndex);
        TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().Single();
        Assert.IsType<TreasureChestSilver>(chest);
        AchievementGroup opened = Achievements.list.Single(g => g.groupId == "Chests.Opened");
        string path = HostScene.PathOf(chest.transform);

        // The first tap opens it; every further tap pays one step: coins first.
        Play(":tap " + path);
        HostScene.Wait(0.5f);
        int coins = GameController.store.coins;
        Play(":tap " + path);
        Assert.True(GameController.store.coins > coins);
        for (int step = 1; step < chest.stepCount; step++)
        {
            HostScene.Wait(0.5f);
            ClosePopups();
            Play(":tap " + path);
        }
        HostScene.Wait(3);
        ClosePopups();
        Assert.Equal(1, opened.current.counter);
        Assert.False(chest.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AtLevelTwoANewDaysDutyRewardsAndItsChestGiveTheFirstTools()
    {
        StartFarm();
        ReachLevel(2);
        DutyController duties = GameController.dutyController;
        int day = duties.gameDayNumber;
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - 86400));
        WaitUntil(() => Panel.IsShowing<NewDayPanel>());
        ClosePopups();
        Assert.Equal(day + 1, duties.gameDayNumber);
        // The rewards take turns from coins and experience; the third is a tool.
        Assert.True(typeof(FarmTool).IsAssignableFrom(duties.rewards[2].items.Single().type), Log);

        // The day's silver chest pays two tools among its steps.
        System.Func<int> tools = () => Product.GetProductsOfType(typeof(FarmTool)).Sum(t => Storage.GetCount(t));
        int held = tools();
        TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().Single();
        string path = HostScene.PathOf(chest.transform);
        for (int step = 0; step < chest.stepCount; step++)
        {
            Play(":tap " + path);
            HostScene.Wait(0.5f);
            ClosePopups();
        }
        Assert.True(tools() > held, Log);
    }

    [Fact]
    public void ACardFromAChestIsRevealedAndThenMarkedSeenInTheCollection()
    {
        StartFarm();
        ReachLevel(3);
        HostScene.Submit("chest silver");
        HostScene.Wait(2);
        TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().Single();
        string path = HostScene.PathOf(chest.transform);
        for (int step = 0; step <= chest.stepCount; step++)
        {
            Play(":tap " + path);
            HostScene.Wait(0.5f);
        }
        // The silver chest's last step is a card: the panel shows it face down, a tap turns it.
        HostScene.Wait(1);
        Assert.True(Panel.IsShowing<BonusItemPanel>(), Log);
        CollectibleProduct card = (CollectibleProduct)Panel.current.contextObject;
        Assert.Equal(1, Storage.GetCount(card.GetType()));
        string bonus = Shown;
        Play(":tap " + bonus + "/Button");
        HostScene.Wait(1.5f);
        Assert.True(Panel.current.transform.Find("Title").gameObject.activeSelf);
        Play(":tap " + bonus + "/Button");
        HostScene.Wait(1);
        Assert.False(Panel.IsShowing<BonusItemPanel>());
        Assert.True(card.IsWaitingForReveal());

        // The next silver chest's card step, drawn, still holds all its rarities, the first one
        // too. (The rarity is drawn at random by weight, so no tap shows this for sure.)
        List<ChestRewardGenerator> steps = TreasureChestsManager.GetRewardsForChest(typeof(TreasureChestSilver));
        CardRewardGenerator cards = steps.OfType<CardRewardGenerator>().Single();
        List<System.Type> rarities = cards.possibleRewards.Select(p => p.value1).ToList();
        Assert.NotNull(cards.Generate(t => true));
        Assert.Equal(rarities, cards.possibleRewards.Select(p => p.value1));
        // Its coin step, drawn again and again, stays in the range the level scales it to.
        ChestRewardGenerator coins = steps.First(g => g.categories.Contains(typeof(Coins)));
        int most = ChestRewardGenerator.GetCoinsValueForLevel(coins.max);
        for (int i = 0; i < 10; i++) Assert.InRange(coins.Generate(t => true).items[0].count, 0, most);

        // In the home's collection the player opens the card's category and taps the new card
        // once, which marks it seen.
        int category = System.Array.FindIndex(CollectiblesStorage.COLLECTIBLES_CATEGORIES, c => c.IsAssignableFrom(card.GetType()));
        Play(":tap Buildings/Home");
        HostScene.Wait(2);
        Assert.True(Panel.IsShowing<HomePanel>(), Log);
        CollectiblesView collection = Object.FindObjectsOfType<CollectiblesView>().Single();
        int waiting = CollectiblesStorage.GetCollectiblesWaitingForAction(CollectiblesStorage.COLLECTIBLES_CATEGORIES[category]);
        string tab = new[] { "Buildings", "Glasses", "Hats", "Toys" }[category];
        Device.Tap(collection.GetComponentsInChildren<BadgedButton>(true).Single(b => b.name == tab).gameObject);
        HostScene.Wait(2);
        ListItem row = collection.listContainer.GetComponentsInChildren<ClickableCollectibleListItem>().Single(r => r.tagObject.GetType() == card.GetType());
        Device.Tap(row.gameObject);
        HostScene.Wait(1);
        Assert.False(card.IsWaitingForReveal());
        Assert.Equal(waiting - 1, CollectiblesStorage.GetCollectiblesWaitingForAction(CollectiblesStorage.COLLECTIBLES_CATEGORIES[category]));
    }

    // Opens the HUD's first quest and claims it.
    static void ClaimFromTheHud()
    {
        Open<QuestPanel>("Canvas3D/HUD/QuestButtons/QuestButton0");
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/ClaimRewardButton");
        HostScene.Wait(2);
    }

    // Taps until the panel shows, closing what pops up in between (a late level-up or hint).
    static void Open<T>(string path) where T : Panel
    {
        for (int i = 0; i < 5 && !Panel.IsShowing<T>(); i++)
        {
            ClosePopups();
            Play(":tap " + path);
            HostScene.Wait(1);
        }
        Assert.True(Panel.IsShowing<T>(), Shown);
    }

    // Taps the object and drags the first action of the panel it opens onto it.
    static void ActOn<T>(string path) where T : Panel
    {
        Open<T>(path);
        Play(":drag IconicItem#1 " + path);
        HostScene.Wait(1);
    }

    [Fact]
    public void TutorialChainGoesOnFromSowingTheFieldsToTheWindmillAndTheFarmersHenhouseAndEggsToTheBakery()
    {
        StartFarm();
        PlayFirstTutorialQuest();
        Quest sow = GameController.dailyQuests.quests.Single();
        // The farm's two fields, unlocked at level 1: the rake plows each, then the wheat of the
        // level-up reward is sown on it.
        List<Field> fields = GameController.buildings.OfType<Field>().ToList();
        Assert.Equal(2, fields.Count);
        Assert.All(fields, f => Assert.True(f.IsUnplowed()));
        foreach (Field f in fields) ActOn<FieldInfoPanel>(HostScene.PathOf(f.transform));
        Assert.All(fields, f => Assert.True(f.IsReadyForSeed()));
        foreach (Field f in fields) ActOn<FieldInfoPanel>(HostScene.PathOf(f.transform));
        Assert.All(fields, f => Assert.True(f.productionController.IsBusyWith(typeof(Wheat))));
        Assert.True(sow.IsCompleted(), Log);
        Assert.Equal(6 - 2, Storage.GetCount(typeof(Wheat)));

        // Quests sheet 2.1 pays 20 coins; 3.1 asks for four wheat in the silo, which are there, so
        // it is done at once and pays 30.
        ClaimFromTheHud();
        Quest collect = GameController.dailyQuests.quests.Single();
        Assert.Equal(GameEvent.Type.PRODUCT_COLLECTED, collect.tasks[0].action);
        Assert.True(collect.IsCompleted());
        Assert.Equal(570 + 20, GameController.store.coins);
        ClaimFromTheHud();
        Quest mill = GameController.dailyQuests.quests.Single();
        Assert.Equal(new[] { GameEvent.Type.BUILDING_FINISHED, GameEvent.Type.PRODUCTION_STARTED }, mill.tasks.Select(t => t.action));
        Assert.Equal(570 + 20 + 30, GameController.store.coins);

        // The windmill from the shop's buildings onto a free spot, its 30 s of building passed and
        // its gift box opened; then it grinds two wheat into chicken feed.
        Open<ShopPanel>("Canvas3D/HUD/ButtonShop");
        HostScene.Wait(1);
        List<ListItem> rows = Panel.current.GetComponentsInChildren<ListItem>().Where(li => li.tagObject != null && li.gameObject.activeInHierarchy).ToList();
        int row = rows.FindIndex(li => ((ShopItem)li.tagObject).type == typeof(Windmill)) + 1;
        // The tutorial takes the camera to its own spot; the player looks at a free one.
        Play(":look CameraSpots/Spot3");
        HostScene.Wait(1);
        Play(":drag ShopItem#" + row + " CameraSpots/Spot3");
        HostScene.Wait(1);
        Windmill windmill = GameController.buildings.OfType<Windmill>().Single();
        Assert.Equal(570 + 20 + 30 - 100, GameController.store.coins);
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - 31));
        HostScene.Wait(1);
        ClosePopups();
        Play(":tap " + HostScene.PathOf(windmill.transform));
        HostScene.Wait(3);
        Assert.True(windmill.constructionReady);
        ActOn<QueuedProductionBuildingPanel>(HostScene.PathOf(windmill.transform));
        Assert.True(windmill.productionController.IsBusyWith(typeof(ChickenFeed)));
        Assert.True(mill.IsCompleted(), Log);

        // Claimed, the tutorial's chain hands over to the farmer's: a henhouse.
        ClaimFromTheHud();
        Quest farmer = GameController.dailyQuests.quests.Single();
        Assert.Equal("Farmer", farmer.categoryName);
        Assert.True(farmer.started);
        Assert.Equal(typeof(Henhouse), farmer.tasks[0].type);
        Assert.DoesNotContain(printed, l => l.Contains("QuestController"));

        // The henhouse from the shop, built and its gift box opened; an empty pen tapped opens the
        // shop at its animal, and two chickens go into it side by side.
        Open<ShopPanel>("Canvas3D/HUD/ButtonShop");
        HostScene.Wait(1);
        rows = Panel.current.GetComponentsInChildren<ListItem>().Where(li => li.tagObject != null && li.gameObject.activeInHierarchy).ToList();
        row = rows.FindIndex(li => ((ShopItem)li.tagObject).type == typeof(Henhouse)) + 1;
        Play(":look CameraSpots/Spot5");
        HostScene.Wait(1);
        Play(":drag ShopItem#" + row + " CameraSpots/Spot5");
        HostScene.Wait(1);
        Henhouse henhouse = GameController.buildings.OfType<Henhouse>().Single();
        string pen = HostScene.PathOf(henhouse.transform);
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - 61));
        HostScene.Wait(1);
        ClosePopups();
        Play(":tap " + pen);
        HostScene.Wait(3);
        Assert.True(henhouse.constructionReady, Log);
        Open<ShopPanel>(pen);
        for (int i = 0; i < 2; i++)
        {
            rows = Panel.current.GetComponentsInChildren<ListItem>().Where(li => li.tagObject is ShopItem && li.gameObject.activeInHierarchy).ToList();
            row = rows.FindIndex(li => ((ShopItem)li.tagObject).type == typeof(Chicken)) + 1;
            Play(":drag ShopItem#" + row + " " + pen + "@" + (3 * i - 1.5f) + ",0");
            HostScene.Wait(2);
        }
        Assert.True(farmer.IsCompleted(), Log);
        ClosePopups();
        Play(":tap " + Shown + "/CloseButton");
        HostScene.Wait(1);

        // The egg quest: the windmill's feed, dragged from the pen's panel onto each chicken.
        ClaimFromTheHud();
        Quest eggs = GameController.dailyQuests.quests.Single();
        Assert.Equal(new[] { GameEvent.Type.ANIMAL_FEED, GameEvent.Type.PRODUCT_COLLECTED }, eggs.tasks.Select(t => t.action));
        Assert.Equal(2, eggs.tasks[1].target);
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - 301));
        HostScene.Wait(1);
        ClosePopups();
        Play(":tap " + HostScene.PathOf(windmill.transform));
        HostScene.Wait(2);
        List<Chicken> chickens = henhouse.animals.OfType<Chicken>().ToList();
        foreach (Chicken c in chickens)
        {
            Open<AnimalBuildingInfoPanel>(pen);
            AnimalPlay.Drag("IconicItem#1", c);
        }
        Assert.Equal(2, eggs.tasks[0].counter);

        // The guide leaves the pen untappable and the chickens tappable: a tap on a chicken that
        // shows a love cloud dismisses it, the next opens its own panel, whose rush lays the egg
        // for free.
        ClosePopups();
        Assert.False(henhouse.interactable);
        int gems = GameController.store.gems;
        for (int i = 0; i < 2; i++)
        {
            Chicken laying = chickens.First(c => c.interactable && c.productionController.IsInProduction());
            for (int tap = 0; tap < 2 && !Panel.IsShowing<ProducingAnimalPanel>(); tap++) AnimalPlay.Tap(laying);
            Assert.True(Panel.IsShowing<ProducingAnimalPanel>(), Shown);
            Assert.Same(laying, Panel.current.contextObject);
            Play(":tap AnimalPanelContent/StatusBar/RushButton/Button");
            HostScene.Wait(2);
            Assert.True(laying.productionController.IsProductReady());
            ClosePopups();
        }
        Assert.Equal(gems, GameController.store.gems);
        // Then the pen's collect action takes both eggs, and the tutorial's bakery comes next.
        foreach (Chicken c in chickens)
        {
            Open<AnimalBuildingInfoPanel>(pen);
            AnimalPlay.Drag("IconicItem#2", c);
        }
        Assert.Equal(2, Storage.GetCount(typeof(Egg)));
        Assert.True(eggs.IsCompleted(), Log);
        ClosePopups();
        ClaimFromTheHud();
        Assert.Equal(typeof(Bakery), GameController.dailyQuests.quests.Single().tasks[0].type);
    }

    // A visitor of the data that comes hours later counts down on the HUD's gift button; when the
    // countdown is over it comes at once, and a visitor queued after it still comes in its time.
    [Fact]
    public void WhenAVisitorsCountdownIsOverTheVisitorQueuedAfterItStillComes()
    {
        StartFarm();
        QuestsGenerator generator = GameController.dailyQuests.generator;
        QuestsGenerator.PriorityQuest later = generator.priorityQuests.First(p => p.quest.delay > 0 && !p.quest.isTutorial);
        generator.usedPriorityQuests.AddRange(generator.priorityQuests.Select(p => p.groupId).Where(id => id != 1 && id != later.groupId));
        PlayFirstTutorialQuest();
        ReachLevel(later.quest.farmLevel);
        // The player is done with the visitor of level 1 (its work, when done, is claimed, else it
        // is sent away); the later one takes its place.
        Quest quest = GameController.dailyQuests.quests.Single();
        WaitUntil(() => quest.started, quest.secondsToStart + 5);
        Open<QuestPanel>("City/Visitors/Visitor" + quest.categoryName);
        if (quest.IsCompleted()) Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/ClaimRewardButton");
        else
        {
            Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/DismissQuestButton");
            HostScene.Wait(0.5f);
            Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/DismissQuestButton");
        }
        HostScene.Wait(1);
        ClosePopups();
        Quest gift = GameController.dailyQuests.quests.Single();
        Assert.True(gift.waitingPriority);
        // The next level queues another visitor, due before the countdown is over.
        ReachLevel(GameController.farmLevel + 1);
        Quest queued = GameController.dailyQuests.quests.Single(q => q != gift);
        Assert.False(queued.started);
        int due = queued.secondsToStart;
        Assert.True(due < gift.secondsToStart);

        // The player comes back when the countdown is over, and waits for the queued visitor.
        HostScene.Submit("time " + (TimeSync.DEBUG_OFFSET - gift.secondsToStart - 1));
        WaitUntil(() => gift.started, 30);
        Assert.True(gift.started, Log);
        // The half hour passes in frames of a second (the next start sets the step back).
        Engine.FixedStep = 1f;
        WaitUntil(() => queued.started, due + 5);
        Assert.True(queued.started, Log);
    }

    // Visitors buy only goods unlocked two levels before (QuestsGenerator.GetSaleProductForLevel),
    // so their buying templates start at level 4. At level 3 a full silo, which lets the farmer and
    // the hipster come only to buy, brings a visitor with work of the level's templates instead.
    [Fact]
    public void AtLevelThreeAFullSiloBringsAVisitorWithWorkOfTheLevelsTemplatesAndNoBuyer()
    {
        StartFarm();
        QuestsGenerator generator = GameController.dailyQuests.generator;
        generator.usedPriorityQuests.AddRange(generator.priorityQuests.Select(p => p.groupId).Where(id => id != 1));
        PlayFirstTutorialQuest();
        ReachLevel(3);
        HostScene.Submit("collect Wheat 45");
        // The player sends the visitor of level 1 away; the one generated next is of level 3.
        Quest quest = GameController.dailyQuests.quests.Single();
        WaitUntil(() => quest.started, quest.secondsToStart + 5);
        Open<QuestPanel>("City/Visitors/Visitor" + quest.categoryName);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/DismissQuestButton");
        HostScene.Wait(0.5f);
        Play(":tap " + QuestPanelPath + "/Wrapper/Buttons/DismissQuestButton");
        HostScene.Wait(1);

        Quest next = GameController.dailyQuests.quests.Single();
        Assert.NotSame(quest, next);
        Assert.False(next.isTradingQuest);
        Assert.DoesNotContain(next.categoryName, new[] { "Farmer", "Hipster" });
        Assert.All(next.tasks, t => Assert.True(t.minFarmLevel <= 3));

        // From difficulty 10 on a visitor brings up to three tasks of its category, and the quest
        // pays the rewards of them all. (The difficulty is drawn at random, so this is built here.)
        Quest more = new Quest(next.categoryName, next.description, 0);
        more.AddTask(next.tasks[0]);
        TaskTemplate other = GameController.dailyQuests.GetCategory(next.categoryName).templates.First(t => t.action != next.tasks[0].action && !t.isTradeTask);
        more.AddTask(new Task(other, null, 1));
        Assert.Equal(more.tasks.Sum(t => t.reward.Count<Coins>()), more.reward.Count<Coins>());
    }
}

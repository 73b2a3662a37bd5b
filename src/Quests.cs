/*
 * Keeps the player's list of visitor quests: it fills free slots with quests from a
 * QuestsGenerator up to a limit set by farm level, schedules each quest that has not started to
 * activate after its delay, sends game events to started quests, and removes and replaces quests
 * when they are finished or cancelled. The generator gets this object as its callback, and the
 * checks in the Getters region decide which templates and products it may use. PopulateQuests and
 * RemoveAndPopulate depend on the generator and the delays set in InitRemoteProperties. At most
 * one QuestController runs at a time and is handed on to another started quest after a quest ends.
 * The state is saved as the quest list followed by the started priority group ids.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Quests : LazyMonoBehaviour, SerializableObject, QuestsGenerator.GeneratorCallback
{
    /// <summary>
    /// Cap on the total number of quests held, delayed prioritized ones included, and also the
    /// undelayed limit from farm level 12 up.
    /// </summary>
    public static int DAILY_QUESTS_MAX = 3;
    public const bool SKIP_COMPLETED_PRIORITY_QUESTS = false;

    public event Action<Quest> onQuestUpdated;
    /// <summary>
    /// Receives the removed quest and its replacement, which is null when none was generated.
    /// </summary>
    public event Action<Quest, Quest> onQuestRemoved;

    /// <summary>
    /// When set, BeginQuestActivation hands the quest to this instead of calling ActivateQuest, and
    /// the quest stays unstarted until ActivateQuest runs.
    /// </summary>
    public Action<Quest> onBeginQuestStart;
    public Action<Quest> onQuestStarted;
    /// <summary>
    /// Raised from OnQuestInstanceCreated for quests that are already started when created or
    /// loaded.
    /// </summary>
    public Action<Quest> onStartedQuestLoaded;

    private List<Quest> _quests = new List<Quest>();
    /// <summary>
    /// Group ids of started priority quests. ReadState clears and refills this same instance rather
    /// than reassigning it, so the list given to the QuestsGenerator constructor is the one that
    /// gets updated.
    /// </summary>
    private List<int> _startedPriorityQuests = new List<int>();
    private QuestsGenerator _generator;
    /// <summary>
    /// Read by CanUseTemplate and CanUseInTradingQuest so the next quest does not repeat the
    /// category action or traded product just removed.
    /// </summary>
    private Quest _lastRemoved;
    private DoubleClickConfirm _skipConfirm;
    private QuestController _currentController;
    /// <summary>
    /// Pending activation callbacks keyed by quest, kept so they can be cancelled on rush or reset.
    /// </summary>
    private Dictionary<Quest, Action> _delayedQuestActivators = new Dictionary<Quest, Action>();

    private ProductCount _cancelPrice;
    private float _delayDefault;
    private float _delayRepeating;
    /// <summary>
    /// Delay offsets passed to GenerateNextQuest: the default one for filling and finishing, the
    /// repeating one (minutes) for same-category non-priority follow-ups, and the after-cancel one
    /// for cancellations.
    /// </summary>
    private float _delayAfterCancel;

    private QuestHelper _questHelper = new QuestHelper {
        enableForNonPriorityQuests = true,
        enableForTradeTasks = true
    };

    /// <summary>
    /// Limit on quests that are not delayed priority quests: for example level 5 gives 1, level 9
    /// gives 2, level 12 or more gives DAILY_QUESTS_MAX.
    /// </summary>
    private int _maxCount {
        get {
            return GameController.farmLevel < 7 ? 1 :
                   GameController.farmLevel < 12 ? 2 : DAILY_QUESTS_MAX;
        }
    }

    #region Base

    protected override void Awake() {
        base.Awake();
        GameSerializer.RegisterController(this, true);
        _skipConfirm = new DoubleClickConfirm(Utils.GetLocalized("UI.TapAgainToSkip"));
    }

    protected override void OnGameInitialized() {
        // A level-up can raise _maxCount, so free slots are filled again.
        Events.Register(OnFarmLevelChanged, GameEvent.Type.FARM_LEVEL);
    }

    protected override void InitRemoteProperties() {
        base.InitRemoteProperties();
        // Quest generation depends on this, so nothing that generates quests can run before
        // InitRemoteProperties.
        _generator = new QuestsGenerator(_startedPriorityQuests);
        _cancelPrice = new ProductCount(new Gems(), Params.GetGeneralGameParam<int>("QUEST_CANCEL_PRICE"));
        // The start delay and the after-cancel delay are clamped to at least 1, and the repeating
        // delay is not.
        _delayDefault = Mathf.Max(1, Params.GetGeneralGameParam<int>("QUEST_START_DELAY"));
        _delayRepeating = Params.GetGeneralGameParam<int>("QUEST_REPEATING_DELAY");
        _delayAfterCancel = Mathf.Max(1, Params.GetGeneralGameParam<int>("QUEST_CANCELLED_START_DELAY"));
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();
        if (GameController.demoMode) {
            // Demo mode marks priority groups 0 to 49 as started.
            for (uint i = 0; i < 50; i++) {
                _startedPriorityQuests.Add((int)i);
            }
        }

        // Nothing is set up when viewing another player's farm or in intro mode, and
        // PostLoadInitialize is public so it can be run later.
        if (GameController.playerManager.IsCurrentPlayerMe() && !GameController.introMode)
            PostLoadInitialize();
    }

    public void PostLoadInitialize() {
        // Loaded quests get event registration and activation timers first. GenerateNextQuest
        // already calls OnQuestInstanceCreated for new quests, so running this after
        // PopulateQuests would register those twice.
        _quests.ForEach(OnQuestInstanceCreated);
        PopulateQuests(_delayDefault);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Events.Unregister(OnFarmLevelChanged, GameEvent.Type.FARM_LEVEL);
        _quests.ForEach(UnregisterFromEvents);

        if (_currentController != null) {
            _currentController.Finish(true);
        }
    }

    /// <summary>
    /// One handler shared by all quests: every started quest receives the event, and a quest that
    /// reports a change is announced through onQuestUpdated on the next frame.
    /// </summary>
    private void HandleEvent(GameEvent ev) {
        foreach (var quest in _quests) {
            if (!quest.started)
                continue;

            if (quest.HandleEvent(ev) && onQuestUpdated != null) {
                // The foreach variable is fresh for each pass, so every deferred call receives its
                // own quest.
                RunNextFrame(() => onQuestUpdated.Invoke(quest));
            }
        }
    }

    private void OnFarmLevelChanged(GameEvent ev) {
        int level = ev.GetObject<int>();
        PopulateQuests(_delayDefault);
    }

    /// <summary>
    /// The first new quest is offset by 0.1 when the list is empty, otherwise by timeDelay, and
    /// each later one adds timeDelay. For example, with one quest held, a delay of 30 and two slots
    /// free, the offsets are 30 and 60.
    /// </summary>
    private void PopulateQuests(float timeDelay) {
        float timeOffset = _quests.Count > 0 ? timeDelay : 0.1f;
        int unlockedLevel = GameController.farmLevel;
        // Both bounds apply: undelayed quests below the level limit and total quests below
        // DAILY_QUESTS_MAX, because delayed priority quests still take slots. A null from the
        // generator ends the loop.
        while (UndelayedCount() < _maxCount && _quests.Count < DAILY_QUESTS_MAX) {
            var newQuest = GenerateNextQuest(timeOffset, null);

            if (newQuest == null)
                break;

            timeOffset += timeDelay;
        }
    }

    /// <summary>
    /// Generates at most one replacement. A finished or cancelled priority quest whose category has
    /// another priority quest pending may be replaced even when the undelayed limit is reached, but
    /// never beyond DAILY_QUESTS_MAX.
    /// </summary>
    private void RemoveAndPopulate(float timeDelay, Quest quest) {
        RemoveQuest(quest);

        Quest newQuest = null;
        bool hasPendingPriorityQuest =
            quest.isPrioritized && _generator.HasNextPriorityQuest(GameController.farmLevel, quest.categoryName);
        if (UndelayedCount() < _maxCount || hasPendingPriorityQuest) {
            if (_quests.Count < DAILY_QUESTS_MAX)
                newQuest = GenerateNextQuest(timeDelay, quest);
        }

        if (onQuestRemoved != null)
            onQuestRemoved(quest, newQuest);
    }

    /// <summary>
    /// Counts every quest except prioritized ones with a positive delay: a normal quest, a priority
    /// quest with delay 5 and a priority quest with delay 0 give 2.
    /// </summary>
    private int UndelayedCount() {
        return _quests.Count(q => !(q.isPrioritized && q.delay > 0f));
    }

    #endregion

    #region Quest anventory

    private void RemoveQuest(Quest quest) {
        _quests.Remove(quest);
        _delayedQuestActivators.Remove(quest);
        UnregisterFromEvents(quest);
        // Remembered for the repetition checks in CanUseTemplate and CanUseInTradingQuest.
        _lastRemoved = quest;
    }

    /// <summary>
    /// Asks the generator again while it returns an already completed non-trading quest, and
    /// returns null as soon as the generator does.
    /// </summary>
    private Quest GenerateNextQuest(float timeDelay, Quest previous) {
        Quest quest;
        do {
            quest = _generator.Generate(GameController.farmLevel, timeDelay, this);
            if (quest == null)
                return null;
        } while (quest.IsCompleted() && !quest.isTradingQuest);

        // previous is null when called from PopulateQuests, so chaining within a category only
        // happens on replacement.
        var isSameCategory = previous != null && quest.categoryName.Equals(previous.categoryName);

        _quests.Add(quest);

        // Tutorial quests and priority quests continuing the previous quest's category start at
        // once with no timer. Other delayed priority quests start delay minutes from now, and
        // same-category normal quests are pushed back by the repeating delay.
        if (quest.isTutorial || isSameCategory && quest.isPrioritized)
            // tutorial or daisy chain quest continuing
            quest.started = true;
        else if (quest.isPrioritized) {
            if (quest.delay > 0f) {
                quest.startTime = Utils.CurrentTime().AddMinutes(quest.delay);
            }
        } else if (isSameCategory)
            quest.startTime = quest.startTime.AddMinutes(_delayRepeating);

        OnQuestInstanceCreated(quest);
        return quest;
    }

    /// <summary>
    /// For prioritized quests only, sets task counters from the current game state so progress made
    /// before activation counts. Most branches cap the counter at the task target.
    /// </summary>
    private void CheckForCompletion(Quest quest) {
        if (quest != null && quest.isPrioritized) {
            foreach (var task in quest.tasks) {
                if (task.action == GameEvent.Type.PRODUCTION_STARTED) {
                    var buildingType = QuestController.GetBuildingForType(task.type);
                    var serialized = GameController.buildings.FirstOrDefault(b => b.GetType().Equals(buildingType));
                    task.counter = Mathf.Min(task.target, QuestController.CountProducts(serialized, task.type));
                } else if (task.action == GameEvent.Type.ANIMAL_ADDED) {
                    task.counter = Mathf.Min(task.target, GameController.animals.Count(a => a.GetType().Equals(task.type)));
                } else if (task.action == GameEvent.Type.ANIMAL_FEED) {
                    var animal = GameController.animals.FirstOrDefault(a => a.GetType() == task.type) as ProducingAnimal;
                    // This return leaves the whole method, so tasks after it keep their old
                    // counters.
                    if (animal == null)
                        return;
                    var producedType = animal.GetProductType();
                    var inStorage = Storage.GetCount(producedType);
                    var inProduction = GameController.animals.Count(a => task.MatchesType(a.GetType()) && !(a as ProducingAnimal).productionController.IsIdle());
                    // Takes the larger of the product count in storage and the number of matching
                    // animals that are busy producing.
                    task.counter = Mathf.Min(task.target, Mathf.Max(inStorage, inProduction));
                } else if (task.action == GameEvent.Type.PET_CHOSEN) {
                    task.counter = Mathf.Min(task.target, GameController.pets.Count);
                } else if (task.action == GameEvent.Type.PET_FEED) {
                    // The unit is the item's points divided by 100. The result is floored at 0 but
                    // not capped at the target.
                    var value = new PetCrisps().GetPoints() / 100.0f;
                    task.counter = Mathf.Max(0, CalculatePetStatusCompletion(task.action, value));
                } else if (task.action == GameEvent.Type.PET_HEAL) {
                    var value = new HealthSirup().GetPoints() / 100.0f;
                    task.counter = Mathf.Max(0, CalculatePetStatusCompletion(task.action, value));
                } else if (task.action == GameEvent.Type.PET_ENERGIZE) {
                    var value = new EnergyDrink().GetPoints() / 100.0f;
                    task.counter = Mathf.Max(0, CalculatePetStatusCompletion(task.action, value));
                } else if (task.action == GameEvent.Type.PET_PLAY || task.action == GameEvent.Type.PET_PLAY_FINISHED) {
                    var value = new Stick().GetPoints() / 100.0f;
                    task.counter = Mathf.Max(0, CalculatePetStatusCompletion(task.action, value));
                } else if (task.action == GameEvent.Type.BUILDING_FINISHED) {
                    task.counter =
                        Mathf.Min(task.target, GameController.buildings.Count(b => b.GetType().Equals(task.type) && b.constructionReady));
                } else if (task.action == GameEvent.Type.REPAIR_BUILDING) {
                    // Expects a building of the task type to exist, and only ever sets the counter
                    // to 1.
                    if (GameController.buildings.First(b => b.GetType().Equals(task.type)).IsRepaired())
                        task.counter = 1;
                } else if (task.action == GameEvent.Type.OBSTACLE_REMOVED) {
                    task.counter = Mathf.Min(GameController.removedObstaclesCount, task.target);
                } else if (task.action == GameEvent.Type.REPAIR_ABANDONED_BUILDING) {
                    task.counter = GameController.buildings.Count(b => task.MatchesType(b.GetType()) && b.IsRepaired());
                } else if (task.action == GameEvent.Type.PRODUCT_COLLECTED) {
                    int counter = Mathf.Min(task.target, Storage.GetCount(task.type));
                    // The counter only goes up, so spending stored products does not undo
                    // progress; the truck and roadside shop branches follow the same rule.
                    if (counter > task.counter)
                        task.counter = counter;
                } else if (task.action == GameEvent.Type.SEED && !quest.isTutorial) {
                    // Skipping tutorial quests to avoid situations where you had this quest and cleared the field before the quest was started
                    task.counter = Mathf.Min(task.target, GameController.buildings.Count(b =>
                        b is Field && !(b as Field).productionController.IsIdle() && (b as Field).productionController.currentRecipe.product.type == task.type));
                } else if (task.action == GameEvent.Type.TREASURE_CHEST_COLLECTED) {
                    if (PetPatronChest.IsCollected())
                        task.counter = 1;
                } else if (task.action == GameEvent.Type.TRUCK_LEFT) {
                    var counter = Mathf.Min(task.target, (int) GameController.stats.completedDeliveryTruckOrders);
                    if (counter > task.counter)
                        task.counter = counter;
                } else if (task.action == GameEvent.Type.FARM_RENAMED) {
                    // Counted as complete from level 5 or once the farm name differs from the
                    // default.
                    if (GameController.farmLevel >= 5 ||
                        GameController.farmName != "Blocky Farm")
                        task.counter = task.target;
                } else if (task.action == GameEvent.Type.DECORATION_BOUGHT) {
                    task.counter = Mathf.Min(task.target, GameController.decorations.Count);
                } else if (task.action == GameEvent.Type.ROADSHOP_SALE_CREATED) {
                    var target = task.target;
                    var boxes = GameController.roadsideShop.GetBoxes();
                    var created = Mathf.Min(target, boxes.Count(b => !b.isEmpty));
                    task.counter = Mathf.Max(created, task.counter);
                } else if (task.action == GameEvent.Type.WEARABLE_PUT_ON) {
                    task.counter = Mathf.Min(task.target, GameController.pets.Count(p => p.GetWearable(task.type.Name) != null));
                } else if (task.action == GameEvent.Type.TREE_WATERED) {
                    task.counter = Math.Min(task.target, GameController.buildings.Count(b => b is FruitTree &&!((FruitTree)b).productionController.IsIdle()));
                }
            }
        }
    }

    /// <summary>
    /// Counts how many units the pets' summed state lies above the starting baseline. For example,
    /// 2 pets with a start value of 0.5, a sum of 1.4 and a unit of 0.2 give (1.4 - 1.0) / 0.2 = 2.
    /// </summary>
    private int CalculatePetStatusCompletion(GameEvent.Type action, float smallestUnit) {
        var sum = GameController.pets.Sum(p => p.GetStateValue(action));
        return Mathf.RoundToInt((sum - Pet.StateInitialValue() * GameController.pets.Count) / smallestUnit);
    }

    private void OnQuestInstanceCreated(Quest quest) {
        RegisterForEvents(quest);

        // Quests not yet started are activated secondsToStart + 1 seconds later, and the handle is
        // kept for cancelling.
        if (!quest.started)
            _delayedQuestActivators[quest] = Invoke(() => BeginQuestActivation(quest), quest.secondsToStart + 1);
        else if (onStartedQuestLoaded != null) {
            onStartedQuestLoaded.Invoke(quest);
        }
        
        if (onQuestUpdated != null)
            onQuestUpdated(quest);
    }

    private void RegisterForEvents(Quest quest) {
        // Trading quests listen for products being collected or removed whatever their tasks are,
        // other quests listen for each task's action. UnregisterFromEvents mirrors this split.
        if (quest.isTradingQuest)
            Events.Register(HandleEvent, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_REMOVED);
        else
            quest.tasks.ForEach(t => Events.Register(HandleEvent, t.action));
    }

    private void UnregisterFromEvents(Quest quest) {
        if (quest.isTradingQuest)
            Events.Unregister(HandleEvent, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_REMOVED);
        else
            quest.tasks.ForEach(t => Events.Unregister(HandleEvent, t.action));
    }

    /// <summary>
    /// Cancels the pending timer, if any, and activates straight away.
    /// </summary>
    public void RushQuestActivation(Quest quest) {
        quest.OnActivationRushed();
        Action activator;
        if (_delayedQuestActivators.TryGetValue(quest, out activator)) {
            CancelInvoke(activator);
            _delayedQuestActivators.Remove(quest);
        }
        BeginQuestActivation(quest);
    }

    private void BeginQuestActivation(Quest quest) {
        // Guards against activating the same quest twice.
        if (quest.started)
            return;

        if (onBeginQuestStart != null)
            onBeginQuestStart(quest);
        else
            ActivateQuest(quest);

        // QUEST_STARTED fires even when activation is handed to onBeginQuestStart, possibly before
        // the quest is actually started.
        Events.Trigger(GameEvent.Type.QUEST_STARTED, quest);
    }

    public void ActivateQuest(Quest quest) {
        // Counters are set before the quest is marked started, so existing progress shows up at
        // once.
        CheckForCompletion(quest);

        if (ShouldAttachController(quest)) {
            CreateAndRunController(quest);
        }

        quest.started = true;
        quest.arrivalTime = Utils.CurrentTime();
        if (onQuestStarted != null)
            onQuestStarted(quest);
    }

    private void CreateAndRunController(Quest quest) {
        // The previous controller's quest, or null, is passed on to the new controller.
        Quest prev = _currentController != null ? _currentController.quest : null;
        _currentController = QuestController.Create(quest, prev);
        _currentController.Run();
    }

    private bool ShouldAttachController(Quest quest) {
        // Only when the quest uses a controller and none is running unfinished.
        return UsesController(quest) && (_currentController == null || _currentController.isFinished);
    }

    public bool UsesController(Quest quest){
        return _generator.UsesController(quest);
    }

    public bool HasAttachedController(Quest quest) {
        return _currentController != null && !_currentController.isFinished && _currentController.quest.MatchesTasks(quest);
    }

    private void AddLoveRewardIfApplicable(Quest quest) {
        // Only at maximum visitor love: the reward is a farm tool once the level reaches the Saw's
        // minimum level, otherwise gems, drawn at random weighted by draw chance.
        if (GameController.instance.persons[quest.categoryName].love >= Values.VISITOR_LOVE_MAX) {
            Type filter = GameController.farmLevel >= new Saw().GetMinLevel() ? typeof(FarmTool) : typeof(Gems);
            List<Product> options = Product.GetProductsForLevel(filter, GameController.farmLevel).ToList();
            float probabilitiesSum = options.Sum(p => p.GetDrawChance());
            Product product = options.RandomWithWeight(probabilitiesSum, p => p.GetDrawChance());
            // Special products roll their own quantity, others give 1.
            int quantity = product is SpecialProduct ? ((SpecialProduct)product).GetRandomQuantity() : 1;
            var reward = new ProductCount(product, quantity).WithSpecialAnimation();
            if (typeof(FarmTool).IsAssignableFrom(reward.type))
                MyGameAnalytics.LogResourceGet(reward, MyGameAnalytics.RESOURCE_FLOW_WAY.Quest);
            Storage.ForType(product.GetType()).AwakeForceMode();
            reward.CollectAndAnimate();
        }
    }

    public bool CanGoToQuest(Quest quest) {
        return _questHelper.CanHelpWith(quest);
    }

    public void GoToQuest(Quest quest) {
        _questHelper.GoToQuestTask(quest);
    }

    public bool CancelQuest(Quest quest) {
        // The first click only arms the confirmation. A confirmed cancel costs one love point and
        // uses the longer after-cancel delay for the replacement.
        if (_skipConfirm.OnClick(quest)) {
            GameController.instance.persons[quest.categoryName].OnLove(-1);
            RemoveAndPopulate(_delayAfterCancel, quest);
            AttachControllerToExisingQuest();
            return true;
        }
        return false;
    }

    public void FinalizeQuest(Quest quest) {
        if (GameController.readonlyMode)
            return;
        if (quest.isTradingQuest) {
            Ingredient requirement = new Ingredient(quest.tasks[0].type, quest.totalTarget);
            // Finalization runs as a callback once the required amount of the traded product has
            // been secured.
            IngredientsManager.TryToUseIngredients(null, new[] {requirement}, () => FinalizeQuestInternal(quest));
        } else {
            FinalizeQuestInternal(quest);
        }
    }

    private void FinalizeQuestInternal(Quest quest) {
        // Bonuses, love reward and quest reward come before removal, and the traded items leave
        // storage before the replacement quest is generated.
        GameController.bonuses.Apply(typeof(Quest), quest);

        AddLoveRewardIfApplicable(quest);
        quest.ClaimReward();

        if (quest.isTradingQuest) {
            Storage.Remove(quest.tasks[0].type, quest.totalTarget);
            Events.Trigger(GameEvent.Type.ITEM_SOLD_TO_VISITOR, quest);
        }

        RemoveAndPopulate(_delayDefault, quest);
        Events.Trigger(GameEvent.Type.QUEST_FINISHED, quest);

        // Only the controller driving this quest's tasks is finished.
        if (_currentController != null && _currentController.quest.MatchesTasks(quest)) {
            _currentController.Finish();
        }

        AttachControllerToExisingQuest();
    }

    private void AttachControllerToExisingQuest() {
        // Hands a free controller slot to the first started quest that needs one.
        Quest started = _quests.Find(q => q.started && ShouldAttachController(q));
        if (started != null) {
            CreateAndRunController(started);
        }
    }

    public QuestCategory GetCategory(string name) {
        return _generator.GetCategory(name);
    }

    public bool IsQuestWithCategoryActive(string category)
    {
        return _quests.Any(q => q.categoryName == category && !q.IsCompleted());
    }

    public static Quest CreateTestQuest(string category, string action, Type type, int target) {
        // Builds a one-task quest from the QuestTemplates row for the action.
        var quest = new Quest(category, "BLA BLA BLA test description", 0);
        var template = new TaskTemplate(action, GameController.parameters.GetRow("QuestTemplates", action));
        quest.AddTask(new Task(template, type, target));
        return quest;
    }

    #endregion

    #region Serialization

    protected override void OnResetState() {
        base.OnResetState();
        // Every pending activation timer is cancelled, and a running controller is finished unless
        // it is locked.
        foreach (var activator in _delayedQuestActivators.Values)
            CancelInvoke(activator);
        _delayedQuestActivators.Clear();
        if (_currentController != null && !_currentController.isFinished && !_currentController.isLocked)
            _currentController.Finish();
    }

    public void WriteState(ES2Writer writer) {
        // ReadState reads in this same order: quests, then started priority group ids.
        writer.Write(_quests);
        writer.Write(_startedPriorityQuests);
    }

    public void ReadState(StateReader reader) {
        _quests = reader.reader.ReadList<Quest>();
        _startedPriorityQuests.Clear();
        _startedPriorityQuests.AddRange(reader.reader.ReadList<int>());
        // Saves at version 1024 or older are repaired for the pet patron chest.
        if (reader.version <= 1024) // 0.8.13
            FixMissingGadgetsFromPetPatronQuest();
    }

    /// <summary>
    /// If the pet patron group was started, no current quest matches its tasks and the chest is not
    /// collected, the chest is collected.
    /// </summary>
    private void FixMissingGadgetsFromPetPatronQuest() {
        var quest = _generator.priorityQuests.Find(pq => pq.quest.ContainsTask(GameEvent.Type.TREASURE_CHEST_COLLECTED));
        if (quest == null)
            return;

        if (_startedPriorityQuests.Contains(quest.groupId)
            && !_quests.Exists(q => q.MatchesTasks(quest.quest))
            && !PetPatronChest.IsCollected())
            PetPatronChest.CollectIfMissing();
    }

    #endregion

    #region Getters

    /// <summary>
    /// Returns a copy, so callers cannot change the internal list.
    /// </summary>
    public List<Quest> quests { get { return new List<Quest>(_quests); } }

    public QuestsGenerator generator { get { return _generator; } }

    /// <summary>
    /// Returns the matching priority group id, or 0 when the quest is not prioritized or has no
    /// match.
    /// </summary>
    public int GetPrioritizedQuestId(Quest quest) {
        if (quest.isPrioritized) {
            var pq = _generator.priorityQuests.Find(q => q.quest.MatchesTasks(quest));
            if (pq != null)
                return pq.groupId;
        }
        return 0;
    } 

    /// <summary>
    /// A category that already has a quest is refused. When storage is full enough only trade
    /// templates are allowed. Otherwise a template is refused if it repeats an action of the quest
    /// just removed from the same category, unless it is a trade task.
    /// </summary>
    public bool CanUseTemplate(TaskTemplate template) {
        bool hasQuestWithCategory = HasQuestWithCategory(template.categoryName);
        if (!hasQuestWithCategory) {
            bool shouldGenerateTradeQuest = ShouldGenerateTradeQuest(template);
            if (shouldGenerateTradeQuest)
                return template.isTradeTask;
            else
                return _lastRemoved == null || _lastRemoved.categoryName != template.categoryName ||
                       template.isTradeTask ||
                       !_lastRemoved.tasks.Any(t => t.MatchesAction(template.action));
        }

        return false;
    }

    public bool CanGenerateQuest(Quest quest) {
        return !HasQuestWithCategory(quest.categoryName);
    }

    public bool CanUseInTradingQuest(Product product) {
        // A product already asked for by a held trading quest, or by the one just removed, is
        // refused.
        bool any = _quests.Any(q => q.isTradingQuest && q.tasks[0].MatchesType(product.GetType()));
        bool lastRemoved = _lastRemoved != null && _lastRemoved.isTradingQuest && _lastRemoved.tasks[0].MatchesType(product.GetType());
        var result = !any && !lastRemoved;
        return result;
    }

    private bool HasQuestWithCategory(string categoryName) {
        return _quests.Any(q => q.categoryName == categoryName);
    }

    public bool ShouldGenerateBigTradeQuest(Type productCategory) {
        Storage storage = Storage.ForType(productCategory);
        // Subtracts the stock of products already claimed by trading quests. For example, a count
        // of 80 with 30 claimed and a capacity of 100 gives 0.5, which is compared with the
        // threshold.
        int leftOverForTrading = storage.count -
            _quests.Sum(q => q.isTradingQuest ? storage.Count(q.tasks[0].type) : 0);
        return ((float)leftOverForTrading / storage.capacity) >
               Params.GetGeneralGameParam<float>("ORDER_VISITOR_BARN_FILL_THRESHOLD");
    }

    private bool ShouldGenerateTradeQuest(TaskTemplate template) {
        Type productCategory = GetProductCategoryForTask(template);

        return ShouldGenerateBigTradeQuest(productCategory);
    }

    public Type GetProductCategoryForTask(TaskTemplate template) {
        // Unknown categories fall back to silo products.
        switch (template.categoryName) {
            case "Farmer":
            case "Hipster":
                return typeof(SiloProduct);
            case "Businessman":
            case "PetPatron":
            case "Tutorial":
                return typeof(BarnProduct);
            default:
                return typeof(SiloProduct);
        }
    }

    #endregion
}

/*
 * A quest is a list of tasks plus a reward that grows as tasks are added. Game events enter
 * through the public HandleEvent, which turns each event's payload into an action, an optional
 * type and a count; the private overload then advances every task that matches. The quest is
 * complete when every task is, and ClaimReward pays out only while the reward is active.
 * WriteState and ReadState store the same fields in the same order, rebuilding each task from its
 * saved action and the QuestTemplates row. CompareTo puts quests not waiting on priority first,
 * then started ones, then earlier arrivals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Random = UnityEngine.Random;

public class Quest : FarmEvent, IComparable
{
    private List<Task> _tasks = new List<Task>();
    private Reward _reward;
    private string _descriptionKey;
    private string _finishedDescriptionKey = string.Empty;
    private bool _needsAttention;
    private bool _isPrioritized;
    private int _maxFarmLevel = int.MaxValue;
    private float _delay;

    //===================================================================
    public Quest() : base(null, 0)
    {
    }
    //===================================================================
    public Quest(string category, string description, float delay) : this(category, description, delay, delay == 0)
    {
    }
    //===================================================================
    public Quest(string category, string description, float delay, bool isPrioritized) : base(category, delay)
    {
        _descriptionKey = description;
        _reward = (new Reward()).SetActive(true);
        // Through the three-argument constructor, a zero delay makes the quest prioritized.
        _isPrioritized = isPrioritized;
        _delay = delay;

        // A prioritized quest whose start time is still ahead begins flagged for attention.
        needsAttention = waitingPriority;
    }
    //===================================================================
    public void AddTask(Task task)
    {
        // The task is added before the reward check because isTradingQuest reads the first task,
        // so the first call already sees its own task.
        _tasks.Add(task);

        // For trading quests each added task's reward is scaled by the modifier once before it
        // is added to the running total.
        if (isTradingQuest)
            _reward += task.reward * Params.GetGeneralGameParam<float>("ORDER_VISITOR_VALUE_MODIFIER");
        else
            _reward += task.reward;
    }
    //===================================================================
    public bool HandleEvent(GameEvent ev)
    {
        // Each case reduces the payload to a type and a count. Product events use the carried
        // product type and count, love uses the integer as the count with no type, and object
        // events such as buildings count one of their runtime type.
        switch (ev.type)
        {
            case GameEvent.Type.PRODUCT_COLLECTED:
            case GameEvent.Type.PRODUCT_REMOVED:
            case GameEvent.Type.ROADSHOP_ITEM_SOLD:
                ProductCount product = ev.GetObject<ProductCount>();
                return HandleEvent(ev.type, product.type, product.count);

            case GameEvent.Type.LOVE_COLLECTED:
                return HandleEvent(ev.type, null, ev.GetObject<int>());

            case GameEvent.Type.BUILDING_FINISHED:
            case GameEvent.Type.REPAIR_ABANDONED_BUILDING:
            case GameEvent.Type.REPAIR_BUILDING:
            case GameEvent.Type.PET_BUILDING_FINISHED:
                Building building = ev.GetObject<Building>();
                return HandleEvent(ev.type, building.GetType(), 1);

            case GameEvent.Type.TREASURE_CHEST_COLLECTED:
                return HandleEvent(ev.type, ev.GetObject<TreasureChest>().GetType(), 1);

            case GameEvent.Type.SEED:
                return HandleEvent(ev.type, ev.GetObject<Product>().GetType(), 1);

            case GameEvent.Type.PRODUCTION_STARTED:
                Recipe recipe = ev.GetObject<ProductionController>().currentRecipe;
                return HandleEvent(ev.type, recipe.product.type, recipe.product.count);

            case GameEvent.Type.WATCH_MOVIE:
                // A movie counts only when the payload type is Cinema or a subclass; otherwise
                // false is returned without touching any task.
                return (typeof(Cinema).IsAssignableFrom(ev.GetObject<Type>()) && HandleEvent(ev.type, null, 1));

            case GameEvent.Type.DECORATION_BOUGHT:
                Decoration decoration = ev.GetObject<Decoration>();
                return HandleEvent(ev.type, decoration.GetType(), 1);

            case GameEvent.Type.WEARABLE_PUT_ON:
                return HandleEvent(ev.type, ev.GetObject<Wearable>().GetType(), 1);

            default:
                // Any other event counts once and is matched against its payload's runtime type,
                // or null when there is no payload.
                return HandleEvent(ev.type, ev.GetObject() != null ? ev.GetObject().GetType() : null, 1);
        }
    }
    //===================================================================
    private bool HandleEvent(GameEvent.Type action, Type type, int count)
    {
        bool handled = false;

        foreach (Task task in _tasks)
        {
            if (task.MatchesAction(action) && task.MatchesType(type))
            {
                // The counter is clamped between 0 and target, so overshoots and negative counts
                // stay in range: counter 4, target 5 and count 3 give 5.
                task.counter = UnityEngine.Mathf.Clamp(task.counter + count, 0, task.target);
                if ((isPrioritized && task.counter == count))
                {
                    MyGameAnalytics.LogDesign(
                    "TASK_FINISHED",
                    new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.TYPE, action.ToString()),
                    new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.SOURCE, type == null ? string.Empty : type.ToString()));
                }

                // True once any task matched, even when clamping left its counter unchanged, so
                // callers learn that the event was relevant rather than that progress changed.
                handled = true;
            }
        }

        return handled;
    }
    //===================================================================

    //===================================================================
    public bool IsCompleted()
    {
        // All returns true for an empty task list.
        return _tasks.All(t => t.completed);
    }
    //===================================================================
    public bool PreviousTasksCompleted(Task task)
    {
        // Needs at least one task. The result ANDs the first task with each later task up to the
        // given one; if the given task is not found after index 0, every task is included.
        bool completed = _tasks[0].completed;
        for (int i = 1; i < _tasks.Count; i++)
        {
            if (_tasks[i] != task)
                completed &= _tasks[i].completed;
            else
                break;
        }

        return completed;
    }
    //===================================================================
    public void ClaimReward()
    {
        if (IsCompleted() && _reward.active)
        {
            // Clearing active before Collect means a second call pays nothing until the reward
            // setter reactivates it.
            _reward.active = false;
            _reward.Collect();

            MyGameAnalytics.LogResourceGet(_reward, MyGameAnalytics.RESOURCE_FLOW_WAY.Quest, categoryName);
        }
    }
    //===================================================================
    public override void WriteState(ES2Writer writer)
    {
        // The write order must match ReadState exactly. Each task's action is written ahead of its
        // state so that the reader can fetch the template before it constructs the task.
        base.WriteState(writer);
        writer.Write(_reward);
        writer.Write(_descriptionKey);
        writer.Write(_finishedDescriptionKey);
        writer.Write(_isPrioritized);
        writer.Write(_tasks.Count);
        foreach (Task task in _tasks)
        {
            writer.Write((int)task.action);
            task.WriteState(writer);
        }
    }
    //===================================================================
    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        _reward = reader.Read<Reward>();
        // Rewards from saves at version 1033 or earlier are reactivated after loading.
        if (reader.version <= 1033)
            _reward.SetActive(true);
        _descriptionKey = reader.Read<string>();
        // The finished description key depends on the save version, falling back to an empty key.
        _finishedDescriptionKey = reader.ReadAfterVersion(1012, string.Empty);
        _isPrioritized = reader.Read<bool>();
        int tasks = reader.Read<int>();
        for (int i = 0; i < tasks; i++)
        {
            GameEvent.Type taskType =  (GameEvent.Type)reader.Read<int>();

            // The template comes from the QuestTemplates row named after the action, not from the
            // saved data, so current template values apply to loaded quests.
            var parameters = GameController.parameters.GetRow("QuestTemplates", taskType.ToString());
            TaskTemplate template = new TaskTemplate(categoryName, parameters);

            _tasks.Add(new Task(template, reader));
        }

        // Recomputed rather than saved, since it depends on the current time.
        needsAttention = waitingPriority;
    }
    //===================================================================
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("Category: ").Append(categoryName)
               .Append("\nTime to start: ").Append(secondsToStart)
               .Append("s");

        foreach (Task task in _tasks)
        {
            builder.Append("\n").Append(task.ToString());
        }

        return builder.ToString();
    }
    //===================================================================
    public int CompareTo(object obj)
    {
        // A non-Quest argument throws on the cast.
        Quest quest = (Quest)obj;

        // False orders before true, so quests not waiting on priority come first. Ties go to
        // started quests first, because the negated flags make started compare as false, then to
        // the earlier arrival time.
        if (waitingPriority == quest.waitingPriority)
        {
            if (started == quest.started)
            {
                if (arrivalTime > quest.arrivalTime)
                    return 1;
                else if (arrivalTime < quest.arrivalTime)
                    return -1;
                else
                    return 0;
            }
            else
            {
                return (!started).CompareTo(!quest.started);
            }
        }
        else
            return waitingPriority.CompareTo(quest.waitingPriority);
    }
    //===================================================================

    //===================================================================
    public List<Task> tasks
    {
        get { return _tasks; }
    }
    //===================================================================
    public Reward reward
    {
        get { return _reward; }
        set
        {
            _reward = value;
            _reward.SetActive(true);
        }
    }
    //===================================================================
    public string description
    {
        get
        {
            // The task whose description key matches the quest's key supplies its type name as the
            // localization argument; otherwise the key is localized without arguments.
            Task task = _tasks.Find(t => t.questDescriptionKey == _descriptionKey);

            if (task != null && task.type != null)
                return Utils.GetLocalized(_descriptionKey, task.typeName);
            else
                return Utils.GetLocalized(_descriptionKey);
        }
        set { _descriptionKey = value; }
    }
    //===================================================================
    public string finishedDescription
    {
        get { return SmartLocalization.LanguageManager.Instance.GetTextValue(_finishedDescriptionKey); }
        set { _finishedDescriptionKey = value ?? string.Empty; }
    }
    //===================================================================
    public bool hasFinishedDescription
    {
        get { return SmartLocalization.LanguageManager.Instance.HasKey(_finishedDescriptionKey); }
    }
    //===================================================================
    public string dynamicDescription
    {
        get
        {
            // Shows the first unfinished task's long description. Once all tasks are done it shows
            // the finished text or else the last task that has a long description, and the plain
            // description fills any empty result.
            Task task = _tasks.Find(t => !t.completed);
            string descr = null;

            if (task != null)
            {
                descr = task.longDescription;
            }
            else if (IsCompleted())
            {
                string finalDescr = finishedDescription;

                if (Utils.IsEmpty(finalDescr))
                {
                    Task foundTask = _tasks.FindLast(t => t.hasLongDescription);

                    if (foundTask != null)
                        descr = foundTask.longDescription;
                }
                else
                {
                    descr = finalDescr;
                }
            }

            if (Utils.IsEmpty(descr))
                descr = description;

            return descr;
        }
    }
    //===================================================================
    public bool isPrioritized
    {
        get { return _isPrioritized; }
    }
    //===================================================================
    public bool isTradingQuest
    {
        // Reads the first task, so it throws on a quest with no tasks.
        get { return _tasks[0].isTradeTask; }
    }
    //===================================================================
    public bool isTutorial
    {
        get { return categoryName.Equals("Tutorial") && _isPrioritized; }
    }
    //===================================================================
    public int totalProgress
    {
        // Progress and target sum over all tasks so they read as one bar: counters 2 and 5 against
        // targets 5 and 5 give 7 of 10.
        get { return _tasks.Sum(t => t.counter); }
    }
    //===================================================================
    public int totalTarget
    {
        get { return _tasks.Sum(t => t.target); }
    }
    //===================================================================
    public override bool shown
    {
        get
        {
            // Completing the first task counts as shown even if the quest was never displayed,
            // which also makes PetSelectionPanel skip the intro animation.
            return base.shown || _tasks[0].completed;
        }
        set
        {
            base.shown = value;
        }
    }
    //===================================================================
    public int farmLevel { get; set; }
    //===================================================================
    public int maxFarmLevel
    {
        get { return _maxFarmLevel; }
        set { _maxFarmLevel = value; }
    }
    //===================================================================
    public float delay
    {
        get { return _delay; }
    }
    //===================================================================
    public bool waitingPriority
    {
        // True only for prioritized quests whose start time has not arrived yet.
        get { return isPrioritized && Utils.CurrentTime() < startTime; }
    }
    //===================================================================
    public bool needsAttention
    {
        get { return _needsAttention; }
        set { _needsAttention = value; }
    }
    //===================================================================
    public bool MatchesTasks(Quest quest)
    {
        if (_tasks.Count == quest.tasks.Count)
        {
            for (int i = 0; i < _tasks.Count; i++)
            {
                // Tasks are compared pairwise in order. Actions must be equal, and a null type on
                // either side matches any type of that action.
                if (!(_tasks[i].action.Equals(quest.tasks[i].action)
                   && (_tasks[i].type == null || quest.tasks[i].type == null || _tasks[i].type.Equals(quest.tasks[i].type))))
                    return false;
            }

            return true;
        }

        return false;
    }
    //===================================================================
    public bool IsSameAs(Quest quest)
    {
        // Only the category and the task shapes are compared; reward and progress are ignored.
        return categoryName == quest.categoryName && MatchesTasks(quest);
    }
    //===================================================================
    public bool ContainsTask(GameEvent.Type taskType)
    {
        return GetTask(taskType) != null;
    }
    //===================================================================
    public Task GetTask(GameEvent.Type taskType)
    {
        // Returns the first task with the action, or null.
        return _tasks.Find(t => t.action == taskType);
    }
    //===================================================================
}

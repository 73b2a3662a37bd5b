/*
 * Builds quests from two parameter sheets. "QuestTemplates" rows become TaskTemplates, grouped
 * into QuestCategory objects and indexed by action; "Quests" rows are grouped by group id into
 * fixed priority quests. Generate first polls a priority quest whose level range fits and whose
 * group id is not yet skipped, recording that id; only when none fits does it build a random quest
 * from a frequency-weighted template. The skip list is the same list object passed to the
 * constructor and exposed as usedPriorityQuests, so callers see every id added here.
 * GeneratorCallback lets the caller veto templates, quests and sale products.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class QuestsGenerator
{
  /// <summary>
  /// Caller hooks consulted while picking templates, priority quests and products for sale tasks.
  /// </summary>
  public interface GeneratorCallback
  {
    bool CanUseTemplate (TaskTemplate template);

    bool CanGenerateQuest (Quest quest);

    bool CanUseInTradingQuest (Product product);

    bool ShouldGenerateBigTradeQuest (Type productCategory);

    Type GetProductCategoryForTask (TaskTemplate template);
  }

  private Dictionary<string, QuestCategory> _categories = new Dictionary<string, QuestCategory>();
  private Dictionary<GameEvent.Type, TaskTemplate> _questTemplates = new Dictionary<GameEvent.Type, TaskTemplate>();
  private List<PriorityQuest> _priorityQuests = new List<PriorityQuest>();
  private List<int> _skipIds = new List<int>();

  public class PriorityQuest
  {
    public Quest quest;
    public int groupId;
    public bool usesController;
  }

  public QuestsGenerator(List<int> skipIds)
  {
    _skipIds = skipIds;
    LoadTemplates();
    LoadPriorityQuests(skipIds);
  }

  // Private methods

  private void LoadTemplates()
  {
    Dictionary<string, object> templates = GameController.parameters.GetSheet("QuestTemplates");

    foreach (object e in templates.Values)
    {
      Dictionary<string, object> entry = (Dictionary<string, object>)e;

      string categoryName = (string)entry[Params.CATEGORY];
      QuestCategory category;

      // A category is created the first time a row names it.
      if (_categories.ContainsKey(categoryName))
      {
        category = _categories[categoryName];
      }
      else
      {
        category = new QuestCategory(categoryName);
        _categories[categoryName] = category;
      }

      TaskTemplate template = new TaskTemplate(categoryName, entry);

      // A later template with the same action replaces the earlier one in this index, while both
      // stay in their categories.
      _questTemplates[template.action] = template;
      category.AddTemplate(template);
    }
  }

  private void LoadPriorityQuests(List<int> skipIds)
  {
    Dictionary<string, object> sheet = GameController.parameters.GetSheet("Quests");
    // Each group id becomes one quest with one task per row, in row order.
    IEnumerable<IGrouping<int, Dictionary<string, object>>> groups = sheet.Values.GroupBy(
                                                                         row => Utils.Cast<int>(((Dictionary<string, object>)row)[Params.GROUP_ID]),
                                                                         row => (Dictionary<string, object>)row);

    foreach (IGrouping<int, Dictionary<string, object>> g in groups)
    {
      Quest quest = null;
      bool usesController = false;
      Reward questReward = null;
      // For group 4 this gives "Quests.Tutorial.Quest4".
      string questDescriptionKey = string.Format("Quests.Tutorial.Quest{0}", g.Key);

      foreach (Dictionary<string, object> entry in g)
      {
        GameEvent.Type action = (GameEvent.Type)Enum.Parse(typeof(GameEvent.Type), (string)entry[Params.TEMPLATE]);
        QuestCategory category;

        if (entry.ContainsKey(Params.CATEGORY))
        {
          category = _categories[entry[Params.CATEGORY].ToString()];
        }
        else
        {
          // Without an explicit category, the first category that holds a template for the action
          // is used; First throws if none does.
          category = _categories.Values.First(c => c.GetTemplate(action) != null);
        }

        object delay;

        if (!entry.TryGetValue(Params.DELAY, out delay))
        {
          delay = 0;
        }

        TaskTemplate template = _questTemplates[action];

        // Only the first row of a group creates the quest, so its category and delay apply to the
        // whole quest.
        if (quest == null)
        {
          quest = new Quest(category.name, questDescriptionKey, Utils.Cast<int>(delay), true);
        }

        // Falls back to the template's quest key when localization lacks the group key; later rows
        // then check the replaced key.
        if (!SmartLocalization.LanguageManager.Instance.HasKey(questDescriptionKey))
        {
          questDescriptionKey = template.questDescriptionKey;
          quest.description = questDescriptionKey;
        }

        int target = Utils.Cast<int>(entry[Params.TARGET]);
        Type type = entry.ContainsKey(Params.TYPE) ? Type.GetType((string)entry[Params.TYPE]) : null;
        // The second row of group 4 gets "Quests.Tutorial.Quest4.Task2" when that key exists.
        string longDescriptionKey = string.Format("{0}.Task{1}", questDescriptionKey, quest.tasks.Count + 1);

        quest.AddTask(new Task(template, type, target, longDescriptionKey));
        // Overwritten on every row, so the last row's minimum level wins; the same holds for
        // reward and maxFarmLevel when present.
        quest.farmLevel = Utils.Cast<int>(entry[Params.MIN_FARM_LEVEL]);

        if (entry.ContainsKey(Params.MAX_LEVEL))
        {
          quest.maxFarmLevel = Utils.Cast<int>(entry[Params.MAX_LEVEL]);
        }

        if (entry.ContainsKey(Params.REWARD))
        {
          questReward = Reward.FromParams((Dictionary<string, object>)entry[Params.REWARD]);
        }

        // The quest uses the tutorial controller if any row sets a positive flag.
        usesController |= entry.ContainsKey(Params.USES_TUTORIAL_CONTROLLER) && Utils.Cast<int>(entry[Params.USES_TUTORIAL_CONTROLLER]) > 0;
      }

      if (quest != null)
      {
        if (questReward != null)
        {
          quest.reward = questReward;
        }

        string followUpDescriptionKey = string.Format("Quests.Tutorial.Quest{0}.Finished", g.Key);

        if (!SmartLocalization.LanguageManager.Instance.HasKey(followUpDescriptionKey))
        {
          // For category "Farm" the fallback is "Quests.Farm.Finished".
          followUpDescriptionKey = string.Format("Quests.{0}.Finished", quest.categoryName);
        }

        quest.finishedDescription = followUpDescriptionKey;
        _priorityQuests.Add(new PriorityQuest { quest = quest, groupId = g.Key, usesController = usesController });
      }
    }
  }

  private Quest PollNextPriorityQuest (int farmLevel, GeneratorCallback callback)
  {
    PriorityQuest pq = null;

    if (_priorityQuests.Count > 0)
    {
      // Takes the first quest in list order that fits the minimum level, passes the callback and
      // is not skipped. A hit whose maxFarmLevel is below the level is skipped for good and the
      // search repeats. At farm level 10, a quest with range 3 to 8 is dropped this way and the
      // next one is tried.
      do
      {
        if (pq != null)
        {
          _skipIds.Add(pq.groupId);
        }

        pq = _priorityQuests.Find(q => q.quest.farmLevel <= farmLevel && callback.CanGenerateQuest(q.quest) && !_skipIds.Contains(q.groupId));
      } 
      while (pq != null && pq.quest.maxFarmLevel < farmLevel);

      if (pq != null)
      {
        // The returned quest is marked used, so it is never polled again.
        _skipIds.Add(pq.groupId);

        return pq.quest;
      }
    }

    return null;
  }

  // Public methods

  public Quest Generate(int farmLevel, float timeDelay, GeneratorCallback callback)
  {
    Quest quest = PollNextPriorityQuest(farmLevel, callback);

    if (quest != null)
    {
      return quest;
    }

    TaskTemplate template = RandomTemplate(farmLevel, callback);

    if (template == null)
    {
      return null;
    }

    QuestCategory category = _categories[template.categoryName];
    int difficulty = GameController.GenerateDifficultyLevel();

    // Placeholder text, replaced by a real key in both branches below.
    quest = new Quest(category.name, "Temporary description", timeDelay);

    if (template.isTradeTask)
    {
      Task task = GenerateTask(template, difficulty, callback);
      // A sell price of 20 with a modifier of 1.5 gives 30 coins.
      int coins = Mathf.RoundToInt(Product.GetSellPrice(task.type) * Params.GetGeneralGameParam<float>("ORDER_VISITOR_VALUE_MODIFIER"));
      task.SetReward(new Reward().SetCoins(coins));
      quest.AddTask(task);
      quest.description = template.questDescriptionKey;
    }
    else
    {
      // Integer division: difficulty 7 gives 1 task, 15 gives 2, 25 or more gives 3.
      int taskCount = Mathf.Min(3, difficulty / 10 + 1);

      quest.AddTask(GenerateTask(template, difficulty, callback));
      taskCount--;

      if (taskCount > 0)
      {
        // Extra tasks exclude the first template and trade tasks; obstacle removal is allowed only
        // while obstacles remain, whatever the farm level.
        Predicate<TaskTemplate> predicate = tt =>
        {
          if (tt.Equals(template))
          {
            return false;
          }

          if(tt.action == GameEvent.Type.OBSTACLE_REMOVED )
          {
            return GameController.obstaclesCount > 0;
          }                   

          return tt.minFarmLevel <= farmLevel && !tt.isTradeTask;
        };

        foreach (TaskTemplate t in category.RandomTemplates(predicate, taskCount))
        {
          quest.AddTask(GenerateTask(t, difficulty, callback));
        }
      }
      
      // Multi-task quests take a random category sentence; a single task uses its own quest
      // description key.
      if(quest.tasks.Count() > 1)
      {
        List<object> sentences = GameController.parameters.GetParam<List<object>>("QuestVisitorDescriptions", category.name, Params.DESCRIPTION);
        quest.description = Utils.Cast<string>(Utils.Random(sentences));
      }
      else
      {
        quest.description = quest.tasks[0].questDescriptionKey;
      }
    }

    return quest;
  }

  public bool HasMorePriorityQuests (int level, IEnumerable<string> ignoreCategories)
  {
    return HasMoreQuests(level, pq => !ignoreCategories.Contains(pq.quest.categoryName));
  }

  public bool HasNextPriorityQuest (int level, string category)
  {
    return HasMoreQuests(level, pq => category == pq.quest.categoryName);
  }

  public bool HasMoreDelayedQuests (int level, IEnumerable<string> ignoreCategories)
  {
    return HasMoreQuests(level, pq => pq.quest.delay > 0 && !ignoreCategories.Contains(pq.quest.categoryName));
  }

  /// <summary>
  /// Unlike polling, this checks maxFarmLevel up front and skips the callback.
  /// </summary>
  private bool HasMoreQuests (int level, Predicate<QuestsGenerator.PriorityQuest> filter)
  {
    return _priorityQuests.Any(pq => !_skipIds.Contains(pq.groupId) &&
    pq.quest.farmLevel <= level && pq.quest.maxFarmLevel >= level && 
    filter(pq));
  }

  public bool UsesController (Quest quest)
  {
    if (!quest.isPrioritized)
    {
      return false;
    }

    if (quest.isTutorial)
    {
      return true;
    }

    // Matches by IsSameAs, not by reference, for quests that are prioritized but not tutorials.
    return _priorityQuests.Exists(q => q.usesController && q.quest.IsSameAs(quest));
  }

  public QuestCategory GetCategory (string name)
  {
    return _categories[name];
  }

  // Private methods

  private TaskTemplate RandomTemplate(int farmLevel, GeneratorCallback callback)
  {
    // Lazy query: the callback runs again each time it is enumerated, once for Sum and again
    // inside RandomWithWeight.
    IEnumerable<TaskTemplate> knownTemplates = _categories.Values.SelectMany(c => c.templates).Where(t => t.minFarmLevel <= farmLevel && callback.CanUseTemplate(t));
    float sum = knownTemplates.Sum(t => t.frequency);

    return Utils.RandomWithWeight(knownTemplates, sum, temp => temp.frequency);
  }

  private Task GenerateTask(TaskTemplate template, int forLevel, GeneratorCallback callback)
  {
    Type type = null;

    // Most actions leave type null; treasure chests and road shop sales fix a type, and sales to
    // characters build a storage-based sale task.
    switch (template.action)
    {
      case GameEvent.Type.OBSTACLE_REMOVED:
        // Capped by the current obstacle count, so a quest never asks for more removals than
        // exist.
        return new Task(template, type, Mathf.Min(GetTarget(type, forLevel, template.difficulty), GameController.obstaclesCount));
      case GameEvent.Type.TREASURE_CHEST_COLLECTED:
        type = typeof(TreasureChest);
        break;
      case GameEvent.Type.ROADSHOP_ITEM_SOLD:
        type = Product.RandomizeProduct(forLevel, typeof(StorageProduct));
        break;
      case GameEvent.Type.ITEM_SOLD_TO_BUSINESSMAN:
      case GameEvent.Type.ITEM_SOLD_TO_HIPSTER:
      case GameEvent.Type.ITEM_SOLD_TO_MAJOR:
      case GameEvent.Type.ITEM_SOLD_TO_PETPATRON:
      case GameEvent.Type.ITEM_SOLD_TO_FARMER:
        return GetSaleTask(template, forLevel, callback);
    }

    int target = GetTarget(type, forLevel, template.difficulty);

    return new Task(template, type, target);
  }

  private int GetTarget(Type type, int level, int difficulty)
  {
    // level here is the generated difficulty passed from Generate. With level 12, template
    // difficulty 2 and experience 9, the bonus is 3 and the target is max(2, round(12 / 6)) = 2.
    // With no type, level 30 and difficulty 1, the target is 30.
    float expBonus = type != null ? Product.GetParameter<int>(type, Params.EXPERIENCE) / 3f : 1;
    int target = Mathf.Max(2, Mathf.RoundToInt(level / (difficulty * expBonus)));

    return target;
  }

  private Task GetSaleTask(TaskTemplate template, int forLevel, GeneratorCallback callback)
  {
    Type productCategory = callback.GetProductCategoryForTask(template);
    Product product = GetSaleProductForLevel(productCategory, callback);

    int count = 0;
    int productCount = product.GetStorageCount();

    // With 0 or 1 items stored, half the computed target is asked, at least 2. With 20 stored, the
    // random factor gives 6 to 8.
    if (productCount >= 0 && productCount < 2)
    {
      count = Mathf.Max(2, Mathf.RoundToInt((GetTarget(product.GetType(), forLevel, template.difficulty) * 1) / 2f));
    }
    else
    {
      count = Mathf.Max(3, Mathf.RoundToInt(product.GetStorageCount() * UnityEngine.Random.Range(0.3f, 0.4f)));
    }

    return new Task(template, product.GetType(), count);
  }

  private Product GetSaleProductForLevel(Type productCategory, GeneratorCallback callback)
  {
    // Uses GameController.farmLevel, not forLevel: at farm level 5 only products with a minimum
    // level up to 3 qualify. Animal feed is always excluded.
    List<Product> products = Product.GetProducts<Producable>(p => productCategory.IsAssignableFrom(p.GetType()) && !typeof(AnimalFeed).IsAssignableFrom(p.GetType()) && p.GetMinLevel() < GameController.farmLevel - 1 && callback.CanUseInTradingQuest(p));
    // Products with exactly one item in storage are preferred over a random pick.
    List<Product> specialProducts = products.Where(p => p.GetStorageCount() == 1).ToList();

    if (callback.ShouldGenerateBigTradeQuest(productCategory))
    {
      products.Sort(new Product.CountComparer());
      // Takes the last product in CountComparer order; the filtered list must not be empty here.
      return products.Last();
    }
    else if (specialProducts.Count > 0)
    {
      return Utils.Random(specialProducts);
    }
    else
    {
      return Utils.Random(products);
    }
  }

  // Accessors

  public List<int> usedPriorityQuests { get { return _skipIds; } }
  public List<PriorityQuest> priorityQuests { get { return _priorityQuests; } }
}

/*
 * Holds one task definition read from a "QuestTemplates" row: action parsed from the ID,
 * difficulty, weight, minimum farm level, description keys, target bounds and base reward. Task
 * extends it through the copy constructor and reads the protected bounds, keys and reward.
 * Equality uses the action alone, so templates from different categories with the same action
 * compare equal.
 */
using System.Collections.Generic;

public class TaskTemplate
{
  private GameEvent.Type _action;
  private string _categoryName;
  private int _difficulty;
  private float _frequency;
  private int _minFarmLevel;
  protected int _minTarget;
  protected int _maxTarget;
  protected string _descriptionKey;
  private string _questDescriptionKey;
  protected Reward _baseReward;

  public TaskTemplate(string categoryName, Dictionary<string, object> entry)
  {
    _categoryName = categoryName;
    // Enum.Parse throws if the ID names no GameEvent.Type member.
    _action = (GameEvent.Type)System.Enum.Parse(typeof(GameEvent.Type), (string)entry[Params.ID]);
    _difficulty = Utils.Cast<int>(entry[Params.DIFFICULTY]);
    _frequency = Utils.Cast<float>(entry[Params.FREQUENCY]);
    _minFarmLevel = Utils.Cast<int>(entry[Params.MIN_FARM_LEVEL]);
    _descriptionKey = (string)entry[Params.TASK_DESCRIPTION];
    _questDescriptionKey = (string)entry[Params.QUEST_DESCRIPTION];
    _minTarget = Utils.Cast<int>(entry[Params.MIN_VALUE]);
    _maxTarget = Utils.Cast<int>(entry[Params.MAX_VALUE]);

    _baseReward = Reward.FromParams((Dictionary<string, object>)entry[Params.REWARD]);
  }

  public TaskTemplate (TaskTemplate other)
  {
    _categoryName = other._categoryName;
    _action = other.action;
    _difficulty = other.difficulty;
    _frequency = other.frequency;
    _minFarmLevel = other._minFarmLevel;
    _minTarget = other._minTarget;
    _maxTarget = other._maxTarget;
    _descriptionKey = other._descriptionKey;
    _questDescriptionKey = other._questDescriptionKey;
    // The copy gets its own Reward object, so SetReward on a task leaves the template's reward in
    // place.
    _baseReward = new Reward(other._baseReward.items);
  }

  // Accessors

  public string categoryName { get { return _categoryName; } }
  public GameEvent.Type action { get { return _action; } }
  public int difficulty { get { return _difficulty; } }
  public float frequency { get { return _frequency; } }
  public int minFarmLevel{ get { return _minFarmLevel; } }
  /// <summary>
  /// Relies on enum order: every action from ITEM_SOLD_TO_BUSINESSMAN through ITEM_SOLD_TO_FARMER
  /// counts as a trade task, including members added between them.
  /// </summary>
  public bool isTradeTask { get { return _action >= GameEvent.Type.ITEM_SOLD_TO_BUSINESSMAN && _action <= GameEvent.Type.ITEM_SOLD_TO_FARMER; } }
  public string questDescriptionKey { get { return _questDescriptionKey; } }

  public override bool Equals (object obj)
  {
    return obj is TaskTemplate && _action == (obj as TaskTemplate)._action;
  }

  public override int GetHashCode ()
  {
    return _action.GetHashCode() * 37;
  }
}

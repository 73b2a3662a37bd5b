/*
 * A template instance with a product type, a target clamped to the template's bounds, a progress
 * counter and an optional long description key. Trade tasks take their progress from current
 * storage rather than the stored counter, and they also match product collect and remove events.
 * State is written and read in the same order: type flag, type name, target, counter, long key.
 * The reward scales the base reward by the target.
 */
using UnityEngine;
using System;

public class Task : TaskTemplate, SerializableObject
{
  public Type _type;
  private int _target;
  private int _counter;
  private string _longDescriptionKey;

  public Task(TaskTemplate template, Type type, int target, string longDescriptionKey = "") : base(template)
  {
    _type = type;
    // With bounds 5 to 20, a requested target of 2 becomes 5 and 30 becomes 20.
    _target = Mathf.Clamp(target, _minTarget, _maxTarget);
    _longDescriptionKey = longDescriptionKey;
  }

  /// <summary>
  /// Fields come only from the reader, which must follow WriteState's order.
  /// </summary>
  public Task(TaskTemplate template, StateReader reader) : base(template)
  {
    ReadState(reader);
  }

  // Accessors

  public int target { get { return _target; } }
  public Type type { get { return _type; } }
  /// <summary>
  /// Multiplies the base reward by the target, so 3 coins per unit with target 4 gives 12.
  /// </summary>
  public Reward reward { get { return _baseReward * target; } }

  public void SetReward(Reward reward)
  {
    _baseReward = reward;
  }

  public bool completed
  {
    get { return counter >= _target; }
  }

  // State handling

  public void WriteState(ES2Writer writer)
  {
    writer.Write(_type != null);

    if (_type != null)
    {
      // Only the simple name is stored, and ReadState resolves it through Type.GetType, so the
      // type must be findable by that name.
      writer.Write(_type.Name);
    }

    writer.Write(_target);
    writer.Write(_counter);
    writer.Write(_longDescriptionKey);
  }

  public void ReadState(StateReader reader)
  {
    bool typeNotNull = reader.Read<bool>();

    if (typeNotNull)
    {
      _type = Type.GetType(reader.Read<string>());
    }

    _target = reader.Read<int>();
    _counter = reader.Read<int>();
    _longDescriptionKey = reader.ReadAfterVersion(1012, string.Empty);
  }

  // Public methods

  public bool MatchesType(Type type)
  {
    // A null type matches anything; otherwise subclasses also match, so a task typed Product
    // accepts any product type.
    return _type != null ? _type.IsAssignableFrom(type) : true;
  }

  public bool MatchesAction(GameEvent.Type action)
  {
    if (isTradeTask)
    {
      // Storage changes must reach trade tasks, since their counter is derived from the storage
      // count.
      return action == this.action || action == GameEvent.Type.PRODUCT_COLLECTED || action == GameEvent.Type.PRODUCT_REMOVED;
    }

    return action == this.action;
  }

  // Accessors

  public int counter
  {
    get
    {
      if (isTradeTask)
      {
        // When the items needed for selling are collected from an external source, the quest
        // will seem further ahead than it actually should be. That's why we update the value
        // with the current storage count.

        return Mathf.Min(Storage.GetCount(_type), _target);
      }

      return _counter;
    }
    set { _counter = value; }
  }

  public string progressText
  {
    get { return string.Format("{0}/{1}", counter, _target); }
  }

  public override string ToString()
  {
    return string.Format("Action: {0}, Type: {1}, Progress: {2}/{3}", action, _type != null ? _type.Name : "none", counter, target);
  }

  public override bool Equals(object obj)
  {
    if (obj is Task)
    {
      Task other = obj as Task;

      // Progress is ignored: tasks with equal action, target and type are equal. The hash code
      // uses the same three values.
      return action == other.action && _target == other.target && Utils.NullEquals(_type, other._type);
    }

    return false;
  }

  public override int GetHashCode()
  {
    return base.GetHashCode() + (_type != null ? _type.GetHashCode() : 0) + _target * 71;
  }

  public string shortDescription { get { return Utils.GetLocalized(_descriptionKey, typeName); } }
  /// <summary>
  /// Null when there is no long key; hasLongDescription then reports false.
  /// </summary>
  public string longDescription { get { return !Utils.IsEmpty(_longDescriptionKey) ? Utils.GetLocalized(_longDescriptionKey, typeName) : null; } }
  public bool hasLongDescription { get { return !Utils.IsEmpty(longDescription); } }
  public string typeName { get { return type == null ? string.Empty : Utils.GetTypeName(type); } }
}

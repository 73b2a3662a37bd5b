/*
 * Ordered levels of one achievement, all driven by the same update and reset events, plus the
 * level whose reward the player claims next. Event progress goes to every unfinished level, so
 * higher levels advance alongside lower ones. Rewards are claimed one level at a time through
 * _currentLevel, which starts at 1 and runs one past the last level once all are claimed. Saved
 * state is _currentLevel followed by each level's counter in AddLevel order, so a read must see
 * the same levels in the same order.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementGroup : SerializableObject {

    public static readonly int ACHIEVEMENT_MAX_LEVEL = 3;

    List<Achievement> _levels = new List<Achievement>();
    int _currentLevel = 1;
    string _groupId;

    public AchievementGroup(string id, Type objectType, GameEvent.Type updateEvent, GameEvent.Type resetEvent) {
        this._groupId = id;
        this.updateEvent = updateEvent;
        this.resetEvent = resetEvent;
        this.objectType = objectType;
    }

    public static AchievementGroup FromParams(string id, Dictionary<string, object> row) {
        // Missing EVENT or RESET_EVENT columns fall back to "NONE"; a missing TYPE leaves
        // objectType null, so counted-product events never match this group.
        GameEvent.Type evType = GameEvent.ParseType(Utils.GetValue(row, Params.EVENT, "NONE").Cast<string>());
        GameEvent.Type resetEvType = GameEvent.ParseType(Utils.GetValue(row, Params.RESET_EVENT, "NONE").Cast<string>());
        string typename = Utils.GetValue(row, Params.TYPE, null).Cast<string>();
        Type objType = typename != null ? Type.GetType(typename) : null;
        return new AchievementGroup(id, objType, evType, resetEvType);
    }

    public GameEvent.Type updateEvent {
        get;
        private set;
    }

    public GameEvent.Type resetEvent {
        get;
        private set;
    }

    public Type objectType {
        get;
        private set;
    }

    public void AddLevel(Achievement achievement) {
        _levels.Add(achievement);
        achievement.level = _levels.Count;
    }

    /// <summary>
    /// Each unfinished level receives the full amount, not only the leftover from the level below.
    /// </summary>
    public void UpdateProgress(int progress) {
        foreach (Achievement achievement in _levels) {
            if (!achievement.completed) {
                achievement.UpdateProgress(progress);
            }
        }
    }

    public void ClaimReward() {
        // Precondition: a reward is claimable; past the last level this index is out of range.
        _levels[_currentLevel - 1].CollectReward();
        _currentLevel++;
    }

    public bool IsCompleted() {
        return _currentLevel > _levels.Count;
    }

    public bool HasRewardToClaim() {
        // The level bound keeps the index inside a three-level group after every reward is
        // claimed.
        return _currentLevel <= ACHIEVEMENT_MAX_LEVEL &&_levels[_currentLevel - 1].reward.active;
    }

    public void WriteState(ES2Writer writer) {
        writer.Write(_currentLevel);
        foreach (Achievement achievement in _levels) {
            achievement.WriteState(writer);
        }
    }

    public void ReadState(StateReader reader) {
        _currentLevel = reader.Read<int>();
        foreach (Achievement achievement in _levels) {
            achievement.ReadState(reader);
        }

        HandleTargetChanges();
    }

    /// <summary>
    /// Repairs restored counters against the sheet's current targets. An unfinished level behind
    /// the next level is raised to that level's counter without an event; counters 4 and 7 with
    /// targets 5 and 20 raise the first to 5, completing it. _currentLevel drops to the lowest
    /// unfinished level below it, and a completed level at _currentLevel gets its reward
    /// reactivated.
    /// </summary>
    private void HandleTargetChanges() {
        for (int i = 0; i < _levels.Count; i++) {
            Achievement achievement = _levels[i];
            if (!achievement.completed && i < _levels.Count - 1) {
                Achievement next = _levels[i + 1];
                if (achievement.counter < next.counter) {
                    achievement.UpdateProgress(next.counter - achievement.counter, false);
                }
            }

            if (!achievement.completed && i + 1 < _currentLevel) {
                _currentLevel = i + 1;
            }
            else if (achievement.completed && achievement.level == _currentLevel) {
                achievement.reward.active = true;
            }
        }
    }

    public int unlockedCount {
        // Every level once the last is completed, otherwise the number of rewards claimed.
        get { return last.completed ? _levels.Count : (_currentLevel - 1); }
    }

    public Achievement current {
        get { return IsCompleted() ? last : _levels[_currentLevel - 1]; }
    }

    public int currentLevel {
        // After all three rewards are claimed _currentLevel is 4, but display reads 3.
        get { return Mathf.Min(_currentLevel, 3); }
    }

    public Achievement last {
        get { return _levels[_levels.Count - 1]; }
    }

    public string groupId {
        get { return _groupId; }
    }
}

/*
 * Singleton that builds every achievement group from the "Achievements" parameter sheet and routes
 * game events into them. Each sheet row becomes one level, added in row order to the group named
 * by its GROUP_ID. The first row of a group sets that group's events and object type. Update
 * events advance matching groups, reset events zero the level being claimed, and unlock events
 * open the UI panel. Groups are saved and restored in dictionary order. Static helpers report
 * unlocked counts and percentages for display.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Achievements : SerializableObject {

    private static Achievements _instance;

    private Dictionary<string, AchievementGroup> _achievements = new Dictionary<string, AchievementGroup>();

    public Achievements() {
        // The first access to instance both registers for saving and loads the sheet.
        GameSerializer.RegisterController(this);
        LoadAchievements();
    }

    public static Achievements instance {
        get {
            if (_instance == null) {
                _instance = new Achievements();
            }
            return _instance;
        }
    }

    private void LoadAchievements() {
        var table = GameController.parameters.GetSheet("Achievements");
        AchievementGroup group = null;
        foreach (var row in table) {
            Dictionary<string, object> achievementParams = row.Value.Cast<Dictionary<string, object>>();
            string id = achievementParams[Params.GROUP_ID].Cast<string>();

            group = _achievements.GetValue(id, null);
            if (group == null) {
                group = AchievementGroup.FromParams(id, achievementParams);
                _achievements[id] = group;
                // Handlers are registered for each group's own event types as the group is
                // created.
                Events.Register(HandleUpdateEvent, group.updateEvent);
                Events.Register(HandleResetEvent, group.resetEvent);
            }

            Achievement achievement = new Achievement(achievementParams);
            group.AddLevel(achievement);
        }

        Events.Register(OnAchievementUnlocked, GameEvent.Type.ACHIEVEMENT_UNLOCKED);
    }

    public int GetAchievementsToUnlock() {
        return list.Count(a => a.HasRewardToClaim());
    }

    private void HandleUpdateEvent(GameEvent ev) {
        // In intro mode update events are ignored entirely, so nothing done there counts.
        if (!GameController.introMode) {
            GameEvent.Type evType = ev.type;
            foreach (AchievementGroup group in _achievements.Values) {
                if (group.updateEvent == evType) {
                    object data = ev.GetObject();
                    // For a bought decoration the payload is replaced by Shop.GetPrice of its
                    // type, which then goes through the ProductCount check below.
                    if (evType == GameEvent.Type.DECORATION_BOUGHT) {
                        data = Shop.GetPrice(data.GetType());
                    }

                    // A ProductCount advances the group by its count only if the group has an
                    // object type assignable from the product's type; any other payload counts as
                    // one.
                    if (data is ProductCount) {
                        ProductCount p = data as ProductCount;
                        if (group.objectType != null && group.objectType.IsAssignableFrom(p.type)) {
                            group.UpdateProgress(p.count);
                            OnAchievementUpdated(group);
                        }
                    }
                    else {
                        group.UpdateProgress(1);
                        OnAchievementUpdated(group);
                    }
                }
            }
        }
    }

    private void HandleResetEvent(GameEvent ev) {
        GameEvent.Type evType = ev.type;
        foreach (AchievementGroup group in _achievements.Values) {
            // Only the level being claimed is reset, and only if not yet complete; higher levels
            // keep their counters.
            if (group.resetEvent == evType && !group.current.completed) {
                group.current.Reset();
                OnAchievementUpdated(group);
            }
        }
    }

    private void OnAchievementUnlocked(GameEvent ev) {
        UIController.instance.ShowAchievementUnlockedPanel(ev.GetObject<Achievement>());
    }

    private void OnAchievementUpdated(AchievementGroup group) {

    }

    public static ICollection<AchievementGroup> list {
        get { return instance._achievements.Values; }
    }

    public static int GetUnlockedAchievementsCount() {
        int total = 0;
        foreach (AchievementGroup group in instance._achievements.Values) {
            total += group.unlockedCount;
        }
        return total;
    }

    public static int GetAchievementsCount() {
        // Groups times ACHIEVEMENT_MAX_LEVEL rather than a sum of real level counts: 12 groups
        // give 36.
        return list.Count * AchievementGroup.ACHIEVEMENT_MAX_LEVEL;
    }

    public static int GetPercentUnlocked() {
        int achivements = GetUnlockedAchievementsCount();
        int max = list.Count * AchievementGroup.ACHIEVEMENT_MAX_LEVEL;
        // With 8 of 36 unlocked, 800 / 36 is about 22.2, which rounds to 22.
        return Mathf.RoundToInt(achivements * 100f / max);
    }

    public static float GetProgress() {
        int achivements = GetUnlockedAchievementsCount();
        int max = list.Count * AchievementGroup.ACHIEVEMENT_MAX_LEVEL;
        return achivements * 1f / max;
    }

    public void WriteState(ES2Writer writer) {
        foreach (AchievementGroup group in _achievements.Values) {
            group.WriteState(writer);
        }
    }

    public void ReadState(StateReader reader) {
        foreach (AchievementGroup group in _achievements.Values) {
            // Saves below version 1252 hold no state for these two groups, so skipping them keeps
            // the reader aligned with the groups that follow.
            if (reader.version < 1252 && (group.groupId == "Fishing.Fish" || group.groupId == "Fishing.Rods")) {
                continue;
            }

            group.ReadState(reader);
        }
    }
}

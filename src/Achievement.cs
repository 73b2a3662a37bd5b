/*
 * One level of an achievement, built from a parameter-sheet row, counting progress toward a fixed
 * target. UpdateProgress adds to the counter and clamps it at the target. On reaching the target
 * it reports to the platform game service, activates the gem-and-experience reward and raises an
 * unlock event. CollectReward later pays that reward out once. Only the counter is saved; target
 * and reward come from the row.
 */
using Prime31;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class Achievement : SerializableObject {

    string _id;
    string _groupId;
    int _target;
    int _counter;
    Reward _reward;
    bool _hidden;

    public Achievement(Dictionary<string, object> row) {
        this._id = Utils.Cast<string>(row[Params.ID]);
        this._groupId = Utils.Cast<string>(row[Params.GROUP_ID]);
        object id;

        // On Android a GOOGLE_ID column, when present, replaces the id sent to the game service.
        if (Application.platform == RuntimePlatform.Android && row.TryGetValue(Params.GOOGLE_ID, out id)) {
            this._id = Utils.Cast<string>(id);
        }

        this._target = Utils.Cast<int>(row[Params.TARGET]);
        this._reward = Reward.GemsAndExp(Utils.Cast<int>(row[Params.GEMS]), Utils.Cast<int>(row[Params.EXPERIENCE]));
    }

    /// <summary>
    /// Returns the part of progress that did not fit: with target 10, counter 8 and progress 5,
    /// left is 2, the counter becomes 10, completion fires and 3 is returned. When left is 0 the
    /// whole progress comes back.
    /// </summary>
    public int UpdateProgress(int progress, bool triggerEvent = true) {
        int left = _target - _counter;
        if (left > 0) {
            _counter = Mathf.Min(_target, _counter + progress);
            // Completion fires only on the call that lands the counter on the target, since later
            // calls see left 0.
            if (_counter == _target) {
                ReportProgress();
                _reward.active = true;
                // Passing false completes the level silently, as AchievementGroup does while
                // repairing restored state.
                if (triggerEvent) {
                    Events.Trigger(GameEvent.Type.ACHIEVEMENT_UNLOCKED, this);
                }
            }
        }
        else {
            Debug.LogError("Report progress on completed achievement");
        }

        return Mathf.Max(0, progress - left);
    }

    void ReportProgress() {
        if (GameController.playerManager.CanReportScores() && NPBinding.GameServices.LocalUser.IsAuthenticated) {
            // Reached only on completion, so progress is 1 and 100 percent is sent.
            NPBinding.GameServices.ReportProgressWithGlobalID(_id, progress * 100f, this.OnProgressReported);
        }
    }

    void OnProgressReported(bool success, string error) {
    }

    public void Reset() {
        _counter = 0;
    }

    public void CollectReward() {
        if (_reward.active) {
            _reward.Collect();
            _reward.active = false;
            Events.Trigger(GameEvent.Type.ACHIEVEMENT_REWARDED, this);
        }
        else {
            Debug.LogError("Attempt to collect inactive reward for achievement " + this.title);
        }
    }

    public void WriteState(ES2Writer writer) {
        writer.Write(_counter);
    }

    public void ReadState(StateReader reader) {
        // Clamped so a saved counter above a lowered target reads as exactly complete.
        _counter = Mathf.Min(reader.Read<int>(), _target);
    }

    public string description {
        get { return string.Format(LanguageManager.Instance.GetTextValue("Achievement." + _groupId + ".Desc"), this.target); }
    }

    public bool completed {
        get { return (_counter >= _target); }
    }

    public bool hidden {
        get { return _hidden; }
        set { _hidden = value; }
    }

    public string id {
        get { return _id; }
    }

    public string title {
        get { return LanguageManager.Instance.GetTextValue("Achievement." + _groupId); }
    }

    public int counter {
        get { return _counter; }
    }

    public int target {
        get { return _target; }
    }

    public Reward reward {
        get { return _reward; }
    }

    public float progress {
        get { return _counter * 1f / _target; }
    }

    /// <summary>
    /// Set by AchievementGroup.AddLevel to the 1-based position in its group.
    /// </summary>
    public int level {
        get;
        set;
    }
}

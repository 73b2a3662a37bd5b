/*
 * Leaderboard tab for the current competition. Scores come from the backend leaderboard that the
 * competition names, and the player's own rank is looked up from the local competition score. Each
 * row shows the medal for its rank. Between Awake and OnDestroy the view listens for
 * COMPETITION_SCORE_UPDATED and passes the new total to the base view.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class CompetitionLeaderboardView: LeaderboardView {

    private GlobalEventMetrics _metrics;

    public CompetitionLeaderboardView() {
        
    }

    protected override void Awake() {
        base.Awake();
        Events.Register(
            OnCompetitionScoreUpdated,
            GameEvent.Type.COMPETITION_SCORE_UPDATED
        );
    }

    /// <summary>
    /// Matches the registration in Awake, so a destroyed view is no longer called on score updates.
    /// </summary>
    private void OnDestroy() {
        Events.Unregister(
            OnCompetitionScoreUpdated,
            GameEvent.Type.COMPETITION_SCORE_UPDATED
        );
    }

    private void OnCompetitionScoreUpdated(GameEvent ev) {
        // The payload is the competition's new total score, which GlobalEventStrategy sends as an
        // int.
        OnMyScoreUpdated(ev.GetObject<int>());
    }

    protected override void ApplyObject(object obj) {
        // Assigned before the base call; UpdateRow reads it for every row.
        _metrics = GlobalEventMetrics.instance;
        base.ApplyObject(obj);
        transform.GetComponentInParent<Panel>().SetTitle("Global Event Leaderboard");
    }

    protected override void UpdateRow(ListItem item) {
        base.UpdateRow(item);
        Score score = item.tagObject as Score;
        item.GetCachedComponent<Image>("ScoreIcon").gameObject.SetActive(true);
        Image medalIcon = item.GetCachedComponent<Image>("Avatar/MedalIcon");
        // The rank decides the medal, and Medal.None hides the icon.
        GlobalEventMetrics.Medal medal = _metrics.GetMedalForRank(score.rank);
        medalIcon.gameObject.SetActive(medal != GlobalEventMetrics.Medal.None);
        UIController.DisplaySprite(
            "Medal" + medal,
            medalIcon
        );
    }

    protected override void LoadScores(Action<List<Score>> callback) {
        Backend.instance.GetTopScores(
            competition.leaderBoard,
            GetLeaderboardLimit(),
            callback
        );
    }

    /// <summary>
    /// Builds the player's entry from the local competition score and asks the backend for that
    /// score's rank. The callback runs only once the rank arrives.
    /// </summary>
    protected override void GetRank(Action<Score> callback) {
        Player player = GameController.playerManager.player;
        Score score = new Score();
        score.score = competition.score;
        score.player = player;
        Backend.instance.GetRank(
            competition.leaderBoard,
            (int) score.score,
            rank => {
                score.rank = rank;
                callback(score);
            }
        );
    }

    protected override bool IsMyScore(Score score) {
        return score.player.id.Equals(
            GameController.playerManager.player.id
        );
    }

    /// <summary>
    /// Read fresh from _object on every access, so it follows the controller's current event. It is
    /// null when that event is not a Competition.
    /// </summary>
    public Competition competition {
        get {
            return (_object as GlobalEventController).currentEvent as Competition;
        }
    }
}

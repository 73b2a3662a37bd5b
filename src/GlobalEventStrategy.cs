/*
 * Runs a competition while it is live. On start, or when found still active, it registers for the
 * game events that can earn points and shows the HUD indicator. HandleEvent turns completed orders
 * into points equal to their experience reward. ReportScore updates the score and announces every
 * goal this update crosses. It then uploads the score, broadcasts the new total and animates the
 * gain. On expiry, OnFinish unregisters the events and hides the indicator. Each lifecycle
 * callback resets the shared _currentCompetition.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;

public class GlobalEventStrategy : EventControllerStrategy, BackendObserver {

    protected Competition _currentCompetition;
    public GlobalEventStrategy() {
    }

    public void OnEventStarted(TimedEvent ev) {
        _currentCompetition = ev as Competition;
        RegisterEvents(_currentCompetition);
        SetupIndicator(true);
    }

    /// <summary>
    /// Unlike OnEventStarted, this also raises the indicator again for a goal that was reached
    /// earlier but not yet claimed.
    /// </summary>
    public void OnEventStillActive(TimedEvent ev) {
        _currentCompetition = ev as Competition;
        RegisterEvents(_currentCompetition);
        SetupIndicator(true);
        var undeliveredReward = goalWithReward;
        if (undeliveredReward != null) {
            IndicateReward(
                undeliveredReward.chestType
            );
        }
    }

   public void OnEventExpired(TimedEvent ev) {
        _currentCompetition = ev as Competition;
        OnFinish();
    }

    public void OnFinish() {
        Events.Unregister(
            HandleEvent,
            _currentCompetition.action,
            GameEvent.Type.TRAIN_WAGON_COMPLETED
        );
        SetupIndicator(false);
    }

    private void RegisterEvents(Competition ev) {
        Events.Register(
            HandleEvent,
            ev.action
        );
        if (ev.action == GameEvent.Type.TRAIN_CARGO_COMPLETED) {
            // cargo completed event contains an list of
            // wagon orders as its main reward, this event
            // informs about individual wagon completion
            Events.Register(
                HandleEvent,
                GameEvent.Type.TRAIN_WAGON_COMPLETED
            );
        }
    }

    protected virtual void SetupIndicator(bool active) {
        var competitionIndicator = UIController.hud.competitionIndicator;
        competitionIndicator.gameObject.SetActive(active);
        // The click listener and amount are only set when the indicator is really active in the
        // hierarchy, which also needs its parents to be active.
        if (active && competitionIndicator.gameObject.activeInHierarchy) {
            Utils.SetListener(
                competitionIndicator.button.onClick, 
                OnIndicatorClick
            );
            competitionIndicator.button.HideBadges();
            competitionIndicator.SetAmount(_currentCompetition.score);
        }
    }

    private void OnIndicatorClick() {
        GameController.eventsBoard.ShowPanel();
    }

    protected virtual void HandleEvent(GameEvent ev) {
        // The competition decides whether this event counts; if it doesn't, no points are given.
        if (!_currentCompetition.CanUpdateScore(ev)) {
            return;
        }

        switch (ev.type) {
            case GameEvent.Type.TRUCK_ORDER_COMPLETED:
            case GameEvent.Type.TRACTOR_ORDER_COMPLETED:
            case GameEvent.Type.TRAIN_WAGON_COMPLETED: {
                // The points equal the experience in the reward, so an order paying 40 experience
                // adds 40 points.
                var order = ev.GetObject<Order>();
                ReportScore(
                    order.reward.Count<Experience>(),
                    ev
                );
                break;
            }
            case GameEvent.Type.TRAIN_CARGO_COMPLETED:
                var train = ev.GetObject<Train>();
                ReportScore(
                    train.mainReward.Count<Experience>(),
                    ev
                );
                break;
        }
    }

    protected void ReportScore(int score, GameEvent ev) {
        int oldScore = _currentCompetition.score;

        _currentCompetition.UpdateScore(score, ev);
        
        // A goal fires only when this update crosses it, meaning old score < goal <= new score.
        // With goals at 100 and 250, going from 90 to 260 fires both goals once.
        foreach (PersonalGoal g in _currentCompetition.goals) {
            if (_currentCompetition.score >= g.score
                && oldScore < g.score) {
                Events.Trigger(
                    GameEvent.Type.PERSONAL_GOAL_REACHED,
                    g
                );
                NotifyPlayer(g);
            }
        }

        // Uploaded after the goal notifications; the broadcast total then feeds the leaderboard
        // views.
        UpdateCloudScore();
        Events.Trigger(
            GameEvent.Type.COMPETITION_SCORE_UPDATED,
            _currentCompetition.score
        );

        AnimateScore(score);
    }

    protected virtual void AnimateScore(int score) {
        new ProductCount(
            new CompetitionPoint(),
            score
        ).WithSpecialAnimation().Animate(
            Input.mousePosition,
            false
        );
    }

    private void NotifyPlayer(PersonalGoal goal) {
        UIController.instance.ShowGlobalEventRewardPanel(goal.chestType);
        IndicateReward(goal.chestType);
    }

    protected virtual void IndicateReward(Type rewardType) {
        UIController.hud.competitionIndicator.OnRequirePlayerAttention(
            true,
            rewardType
        );
        GameController.eventsBoard.ShowNotification();
    }

    protected virtual void UpdateCloudScore() {
        // Nothing is uploaded for players who can't report scores, or when the competition isn't
        // ongoing.
        if (!GameController.playerManager.CanReportScores()) {
            Debug.Log("Banned player can't submit scores");
            return;
        }
        if (_currentCompetition != null && _currentCompetition.isOngoing) {
            ScoreUpdate su = _currentCompetition.GetScoreData();
            Backend.instance.UpdateMyScore(su, OnScoreReported);
        }
    }

    private void OnScoreReported(bool success) {
        Debug.Log("Score reported: " + success);
    }

    /// <summary>
    /// When the backend becomes available, the current score is uploaded again.
    /// </summary>
    public void OnBackendAvailable() {
        UpdateCloudScore();
    }

    public void OnBackendUnreachable() {

    }

    /// <summary>
    /// The last goal in list order that is reached but unclaimed, or null when there is none.
    /// </summary>
    public PersonalGoal goalWithReward {
        get {
            return _currentCompetition.goals.LastOrDefault(
                g => _currentCompetition.score >= g.score
                    && !g.rewardTaken
            );
        }
    }
}

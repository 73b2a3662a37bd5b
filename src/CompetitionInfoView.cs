/*
 * Fills the competition tab of the events panel from a GlobalEventController. The base class shows
 * the intro text, the timers and the event image. This subclass adds a score progress bar with one
 * threshold marker per personal goal. Once the event has expired, it shows the final score and
 * medal instead. It also shows a claim area whenever a goal has been reached but its chest not yet
 * taken. Awake caches child objects by path and must run before ApplyObject. ApplyObject decides
 * which of the progress bar, the reward area and the next-event info are visible, ClaimChest hands
 * out the chest and closes the panel, and LazyUpdate keeps the bar in step with the score.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CompetitionInfoView: GlobalEventInfoView {

    private ProgressBar _progressBar;
    protected Competition _currentCompetition;
    private GameObject _rewardInfo;
    private Text _rewardDescription;
    private ButtonTransitionAnimator _claimButton;
    /// <summary>
    /// Goal whose chest the claim button hands out; set by ApplyObject and null when nothing is
    /// claimable.
    /// </summary>
    private PersonalGoal _toClaim;
    private Transform _chestImageWrapper;
    private Transform _inactiveInfo;
    private Text _scoreText;
    private Image _medalIcon;

    public CompetitionInfoView() {

    }

    protected override void Awake() {
        base.Awake();

        _progressBar = transform.Find("ProgressBar").GetComponent<ProgressBar>();
        _progressBar.SetFormatter(new ProgressBar.SlashFormatter(_progressBar));
        _rewardInfo = transform.Find("RewardInfo").gameObject;
        _rewardDescription = _rewardInfo.transform.Find("Description").GetComponent<Text>();
        _claimButton = _rewardInfo.transform.Find("ClaimButton").GetComponent<ButtonTransitionAnimator>();
        Utils.SetListener(
            _claimButton.button.onClick,
            ClaimChest
        );
        _claimButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Claim");
        _chestImageWrapper = _rewardInfo.transform.Find("ChestImage");
        _inactiveInfo = transform.Find("InactiveInfo");
        _scoreText = _inactiveInfo.Find("Score").GetComponent<Text>();
        _medalIcon = _inactiveInfo.Find("Medal").GetComponent<Image>();

        transform.Find("Intro/Description/Title").GetComponent<Text>().text = Utils.GetLocalized("Panel.Events.Announcement");
        transform.Find("Intro/Description/Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.Events.ThanksForParticipation");
        transform.Find("ActiveInfo/Timer").GetComponent<Text>().text = Utils.GetLocalized("Panel.TimeLeft");
        transform.Find("NextEventInfo/Timer").GetComponent<Text>().text = Utils.GetLocalized("Panel.Events.NextEvent");
    }

    protected override void ApplyObject(object obj) {
        // The base call comes before the visibility choices below, because the base call makes
        // _nextEventInfo visible on expiry, and the claim branch must be able to hide it again
        // afterwards.
        _currentCompetition = ((obj as GlobalEventController).currentEvent as Competition);
        base.ApplyObject(obj);
        bool inactive = _currentCompetition.expired;
        _inactiveInfo.gameObject.SetActive(inactive);
        _progressBar.gameObject.SetActive(!inactive);
        // Written even while the event runs, but only seen through _inactiveInfo after expiry.
        _scoreText.text = _currentCompetition.score.ToString();
        DisplayMedal(); 

        if (!inactive) {
            PaintGoals(_currentCompetition.goals);
        }

        // Find returns the first goal in list order whose score is reached and whose chest is not
        // taken. With goals at 100 and 200 in that order and a score of 250, it picks the 100
        // goal.
        _toClaim = _currentCompetition.goals.Find(
            g => _currentCompetition.score >= g.score
                && !g.rewardTaken
        );
        // Returns the chest image from an earlier apply to the pool, so repeated applies don't
        // stack images in the wrapper.
        if (_chestImageWrapper.childCount > 0) {
            ObjectPool.Dispose(_chestImageWrapper.GetChild(0).gameObject, 0);
        }
        // With nothing to claim, the bar shows only while the event runs. When a goal is
        // claimable, the reward area replaces both the bar and the next-event info, even after
        // expiry.
        if (_toClaim == null) {
            _progressBar.gameObject.SetActive(!inactive);
            _rewardInfo.SetActive(false);
        } else {
            _progressBar.gameObject.SetActive(false);
            _nextEventInfo.gameObject.SetActive(false);
            _rewardInfo.SetActive(true);
            _rewardDescription.text = Utils.GetLocalized(
                "Panel.Events.PersonalGoal"
            );
            _claimButton.SetPulseEnabled(true);
            TreasureChest.GetImage(
                _toClaim.chestType
            ).transform.SetParent(
                _chestImageWrapper,
                false
            );
        }
    }

    /// <summary>
    /// Shows a medal only when this competition is the last one the metrics recorded for its type.
    /// Otherwise Medal.None hides the icon, and the sprite name is "Medal" followed by the enum
    /// name.
    /// </summary>
    private void DisplayMedal() {
        GlobalEventMetrics metrics = GlobalEventMetrics.instance;
        GlobalEventMetrics.Medal medal = GlobalEventMetrics.Medal.None;
        var type = _currentCompetition.GetType();
        if (_currentCompetition.eventId == metrics.GetLastEventId(type)) {
            medal = metrics.GetRecentMedal(type);
        }
        _medalIcon.gameObject.SetActive(medal != GlobalEventMetrics.Medal.None);
        UIController.DisplaySprite(
            "Medal" + medal,
            _medalIcon
        );
    }

    /// <summary>
    /// The bar's maximum is the highest goal score. An empty goal list makes Max throw.
    /// </summary>
    private void PaintGoals(List<PersonalGoal> goals) {
        _progressBar.maxValue = goals.Max(g => g.score);
        _progressBar.SetProgress(
            _currentCompetition.score
        );
        // The callback runs once per goal index. It labels the marker with the goal score, shows
        // the chest sprite, wires the tooltip and returns that goal's score for the threshold.
        _progressBar.PaintTresholds(
            Prefabs.UI_DAILY_REWARD_TRESHOLD,
            goals.Count,
            (t, index) => {
                var button = t.GetComponent<LabeledButton>();
                PersonalGoal goal = goals[index];
                button.label = goal.score.ToString();
                UIController.DisplaySprite(
                    goal.chestType,
                    button.icon
                );
                button.onTooltip = p => {       
                    OnChestPointer(button, index);
                };
                return goal.score;
            }
        );
    }

    /// <summary>
    /// Relies on _toClaim from the last ApplyObject; the button is only visible when it is set. The
    /// goal is marked taken before the chest spawns, and the HUD indicator's attention state is
    /// cleared before the panel closes.
    /// </summary>
    private void ClaimChest() {
        _toClaim.rewardTaken = true;
        GetChestSpawnTarget().SpawnTreasureChest(_toClaim.chestType);
        CameraController.instance.FocusOnTarget(GetChestSpawnTarget().gameObject);
        UIController.hud.competitionIndicator.OnRequirePlayerAttention(false, null);
        Panel.current.Dismiss();
    }

    /// <summary>
    /// Virtual so a subclass can spawn the chest on another map object; by default the chest goes
    /// to the events board.
    /// </summary>
    protected virtual MapObject GetChestSpawnTarget() {
        return GameController.eventsBoard;
    }
 
    /// <summary>
    /// For an unclaimed goal, the tooltip shows the points still missing. A goal of 300 with a
    /// score of 120 shows 180.
    /// </summary>
    private void OnChestPointer(Button b, int index) {
        var t = b.transform as RectTransform;
        var g = _currentCompetition.goals[index];
        string chestName = SmartLocalization.LanguageManager.Instance.GetTextValue(g.chestType.Name);

        if (g.rewardTaken) {
            Tooltip.Show(
                t,
                chestName,
                Utils.GetLocalized("Panel.Events.AlreadyReceived")
            );    
        } else {
            Tooltip.Show(
                t,
                chestName,
                string.Format(
                    Utils.GetLocalized("Panel.Events.GetItFor"),
                    g.score
                ),
                string.Format(
                    Utils.GetLocalized("Panel.Events.PointsLeft"),
                    g.score - _currentCompetition.score
                )
            );
        }
    }

    /// <summary>
    /// The base call refreshes the countdowns. The bar is updated even while it is hidden.
    /// </summary>
    protected override void LazyUpdate() {
        base.LazyUpdate();
        _progressBar.SetProgress(_currentCompetition.score);
    }
}

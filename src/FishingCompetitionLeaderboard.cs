/*
 * Leaderboard tab for the fishing competition. Top scores are fetched from the backend, and each
 * row shows a per-species table of best masses with colour, sprite and weight-level icon, plus a
 * medal for the row's rank. The player's own row is built locally from the current event's score
 * data and ranked by a backend call. The event comes from the controller object the view was
 * applied to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FishingCompetitionLeaderboard : LeaderboardView
{
    private GlobalEventMetrics _metrics;

    protected override void Awake()
    {
        base.Awake();
        _metrics = GlobalEventMetrics.instance;
    }

    protected override bool UpdateSelf()
    {
        return false;
    }

    protected override string GetRowPrefabName()
    {
        return Prefabs.UI_FISHING_SCORE_ITEM;
    }
    
    protected override void UpdateRow(ListItem item)
    {
        base.UpdateRow(item);

        Score score = item.tagObject as Score;
        int fishTypeCount = fishingEvent.fishTypeCount;
        // Table cells are named from 1 while the event arrays are 0-based, so cell i shows species
        // index i - 1.
        for (int i = 1; i <= fishTypeCount; i++)
        {
            // Detailed scores are integers stored at SCORE_PRECISION decimals, and this turns them
            // back into a mass.
            float mass = Utils.IntToFloat(score.detailedScore[i - 1], FishingEvent.SCORE_PRECISION);
            System.Type fishType = fishingEvent.GetFishType(i - 1);
            item.GetCachedComponent<Image>(string.Format("Table/{0}", i)).color = FishingRegistry.GetColorForFish(fishType);
            Text weight = item.GetCachedComponent<Text>(string.Format("Table/{0}/Weight", i));
            weight.text = Utils.GetLocalizedWeight(mass).ToString("0.00");

            FishingRegistry.WeightLevel w = FishingRegistry.GetWeightLevel(fishType, mass);
            Selectable fish = item.GetCachedComponent<Selectable>(string.Format("Table/{0}/Fish", i));
            UIController.DisplaySprite(fishType, fish.targetGraphic as Image);
            
            // A locked species still shows its sprite, but it is not interactive and its weight
            // icon is hidden.
            bool unlocked = FishingRegistry.instance.IsFishUnlocked(fishType);
            fish.interactable = unlocked;
            
            Image weightIcon = item.GetCachedComponent<Image>(string.Format("Table/{0}/WeightIcon", i));
            UIController.DisplaySprite("FishWeight" + w, weightIcon);
            weightIcon.enabled = unlocked;
        }
        Image medal = item.GetCachedComponent<Image>("Avatar/MedalIcon");
        GlobalEventMetrics.Medal m = _metrics.GetMedalForRank(score.rank);
        medal.gameObject.SetActive(m != GlobalEventMetrics.Medal.None);
        // Sprite names are the prefix plus the enum value's name; the icon is hidden when the rank
        // earns no medal.
        UIController.DisplaySprite("Medal" + m, medal);
    }

    protected override void LoadScores(System.Action<List<Score>> callback)
    {
        Backend.instance.GetTopScores(fishingEvent.leaderBoard, GetLeaderboardLimit(), callback);
    }

    protected override void GetRank(System.Action<Score> callback)
    {
        ScoreUpdate eventScoreData = fishingEvent.GetScoreData();

        Score myScore = new Score {
            detailedScore = eventScoreData.detailedScore,
            score = eventScoreData.score,
            player = GameController.playerManager.player
        };

        // The rank is looked up by the total score cast to int. The callback then receives the
        // local score with that rank filled in.
        Backend.instance.GetRank(fishingEvent.leaderBoard, (int) myScore.score, rank => {            
            myScore.rank = rank;
            callback(myScore);
        });
    }

    protected override bool IsMyScore(Score score)
    {
        return score.player.id == GameController.playerManager.player.id;
    }

    private FishingEvent fishingEvent
    {
        get { return ((_object as GlobalEventController).currentEvent as FishingEvent); }
    }
}

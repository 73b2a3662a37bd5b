/*
 * Medal leaderboard on the native service, where each score value packs a level and bronze, silver
 * and gold counts that GlobalEventMetrics decodes. ApplyObject marks the event metrics as seen,
 * sets the title, clears the panel and HUD badges, then runs the base setup and reports myScore as
 * the player's own score. GetRank keeps the base rank but swaps in the metrics value.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class MedalsLeaderboardView : GameCenterLeaderboardView 
{
    private GlobalEventMetrics _metrics;
    
    protected override void ApplyObject(object obj)
    {
		// Assigned here and used by GetLevelFromScore, UpdateRow and GetRank, so those need
		// ApplyObject to have run first.
		_metrics = GlobalEventMetrics.instance;
        _metrics.OnAttentionPay();

        // Set title
        SocialPanel panel = GetComponentInParent<SocialPanel>();
        panel.SetTitle(Utils.GetLocalized("Panel.Events.MedalsLeaderboard.Title"));
        panel.RefreshBadges(null);
        
        UIController.hud.SetSocialButtonBadgesActive(false);
        
        // Runs only after _metrics is assigned.
        base.ApplyObject(obj);
        OnMyScoreUpdated(_metrics.myScore);
    }
    
    protected override string GetLeaderboardId()
    {
        return GlobalEventMetrics.GetMedalLeaderboard();
    }

    protected override int GetLevelFromScore(long score)
    {
        return _metrics.DecodeLevel(score);
    }

    protected override string GetRowPrefabName()
    {
        return Prefabs.UI_MEDAL_SCORE_ITEM;
    }

    protected override void UpdateRow(ListItem item)
    {
        base.UpdateRow(item);

        // Value is medal count
        Score score = item.tagObject as Score;
        int val1 = _metrics.DecodeBronzeMedals(score.score);
        int val2 = _metrics.DecodeSilverMedals(score.score);
        int val3 = _metrics.DecodeGoldMedals(score.score);

        // Medals count
        item.GetCachedComponent<Text>("MedalsCount/Level1").text = val3.ToString();
        item.GetCachedComponent<Text>("MedalsCount/Level2").text = val2.ToString();
        item.GetCachedComponent<Text>("MedalsCount/Level3").text = val1.ToString();
    }

    protected override void GetRank(System.Action<Score> callback)
    {
        base.GetRank(delegate(Score score) {
            // The local metrics value replaces the score read from the native leaderboard.
            score.score = _metrics.myScore;
            callback(score);
        });
    }
}

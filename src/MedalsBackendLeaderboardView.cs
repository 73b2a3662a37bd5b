/*
 * Builds the medal ranking from the backend: each returned player becomes a Score ranked by
 * 1-based list position with medalScore as its value, and the local player's own row is unranked
 * at -1.
 */
using System;
using System.Collections.Generic;

public class MedalsBackendLeaderboardView : MedalsLeaderboardView
{
    protected override void LoadScores(Action<List<global::Score>> callback)
    {
        Backend.instance.GetMedalRanking(delegate(List<Player> players)
        {
            List<global::Score> scores = new List<global::Score>();
            for (int i = 0; i < players.Count; i++)
            {
                // Rank depends on the backend returning players in ranking order.
                global::Score score = CreateScore(players[i], i + 1);
                scores.Add(score);
            }
            callback(scores);
        });
    }

    private global::Score CreateScore(Player player, int rank)
    {
        global::Score score = new global::Score();
        score.rank = rank;
        score.score = player.medalScore;
        score.player = player;
        return score;
    }

    protected override bool IsMyScore(global::Score score)
    {
        // Rows are matched to the local player by id equality.
        return GameController.playerManager.player.id == score.player.id;
    }
    
    protected override void GetRank(Action<global::Score> callback)
    {
        Player player = GameController.playerManager.player;
        global::Score score = CreateScore(player, -1);
        callback(score);
    }
}

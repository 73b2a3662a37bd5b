/*
 * Builds the global leaderboard from the game's backend rather than the native service: each
 * returned player becomes a Score whose rank is its 1-based list position and whose value is the
 * player's score cast to long.
 */
using System;
using System.Collections.Generic;

public class GlobalBackendLeaderboardView : GlobalLeaderboardView
{
    protected override void LoadScores(Action<List<global::Score>> callback)
    {
        Backend.instance.GetGlobalLeaderboard(delegate(List<Player> players)
        {
            List<global::Score> scores = new List<global::Score>();
            for (int i = 0; i < players.Count; i++)
            {
                // Rank comes from list order, so the backend must return players already sorted.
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
        score.score = (long) player.score;
        score.player = player;
        return score;
    }

    protected override bool IsMyScore(global::Score score)
    {
        return GameController.playerManager.player.id == score.player.id;
    }
    
    protected override void GetRank(Action<global::Score> callback)
    {
        Player player = GameController.playerManager.player;
        // Rank -1 marks the local player's row as unranked, since this list is not searched for
        // them.
        global::Score score = CreateScore(player, -1);
        callback(score);
    }
}

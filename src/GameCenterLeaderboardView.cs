/*
 * Loads global all-time scores from the native game services leaderboard in pages and turns them
 * into the game's own Score and Player records. LoadScores creates the leaderboard and starts a
 * completion delegate that requests the next page itself until enough scores arrive or a page
 * comes back empty, then passes the converted list to the caller. Subclasses supply the
 * leaderboard id and how a raw score value maps to a player level. GetRank reads the local user's
 * score from the leaderboard made by the latest LoadScores, so before any load it returns an empty
 * score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VoxelBusters.NativePlugins;
using NativeScore = VoxelBusters.NativePlugins.Score;

public abstract class GameCenterLeaderboardView : LeaderboardView 
{
    /// <summary>
    /// Loading stops once this many scores are collected; with pages of LIMIT that is four requests
    /// (25, 50, 75, 100).
    /// </summary>
    private const int SCORES_COUNT = 100;
    private const int LIMIT = 25;

    private Leaderboard _leaderboard;
    /// <summary>
    /// Kept in a field so the delegate can pass itself to LoadMoreScores for each following page.
    /// </summary>
    private Leaderboard.LoadScoreCompletion _scoresCallback;

    protected abstract string GetLeaderboardId();

    protected abstract int GetLevelFromScore(long score);

    protected override void LoadScores(Action<List<global::Score>> callback)
	{
        // Replaced on every load; GetRank later reads LocalUserScore from this same instance.
        _leaderboard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(GetLeaderboardId());
	    if (_leaderboard == null)
	    {
	        // The callback still completes, with an empty list, when no leaderboard can be
	        // created.
	        callback(new List<global::Score>());
            return;
	    }

		_leaderboard.UserScope = eLeaderboardUserScope.GLOBAL;
		_leaderboard.MaxResults = LIMIT;
		_leaderboard.TimeScope = eLeaderboardTimeScope.ALL_TIME;

	    List<NativeScore> loadedScores = new List<NativeScore>();

        _scoresCallback = delegate(NativeScore[] scores, NativeScore myScore, string error) {
            loadedScores.AddRange(scores);
            // Example: pages of 25, 25, 10 then 0 give 60 scores; the empty fourth page ends the
            // loop instead of requesting forever.
            if (loadedScores.Count < SCORES_COUNT && scores.Length > 0)
            {
                _leaderboard.LoadMoreScores(eLeaderboardPageDirection.NEXT, _scoresCallback);
            }
            else
            {
                JoinUsers(loadedScores, callback);
            }
	    };
		_leaderboard.LoadTopScores(_scoresCallback);
	}

    private void JoinUsers(List<NativeScore> scores, Action<List<global::Score>> callback)
    {
        List<global::Score> result = scores.Select(CreateScore).ToList();
        callback(result);
    }

    private global::Score CreateScore(NativeScore score)
    {
        global::Score result = new global::Score();
        result.rank = score.Rank;
        result.score = score.Value;
        result.player = CreatePlayer(score);
        return result;
    }

    protected override bool IsMyScore(global::Score score)
    {
        return GameController.playerManager.player.gameCenterId.NullEquals(score.player.gameCenterId);
    }

    private Player CreatePlayer(NativeScore score)
    {
        Player result = new Player();
        result.gameCenterId = score.User.Identifier;
        result.name = score.User.Alias;
        result.level = GetLevelFromScore(score.Value);
        result.avatar = GameController.playerManager.defaultPicture;
        return result;
    }

    protected override void GetRank(Action<global::Score> callback)
    {
        Player player = GameController.playerManager.player;
        global::Score score;
        if (_leaderboard == null || _leaderboard.LocalUserScore == null)
        {
            score = new global::Score();
        }
        else
        {
            score = CreateScore(_leaderboard.LocalUserScore);
        }
        // The local player record replaces whatever player CreateScore built from the native user.
        score.player = player;
        callback(score);
    }
}

/*
 * Friends variant of the competition leaderboard. It loads scores only for the player's Facebook
 * friends who play, and uses its own title and row prefab.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class FriendsCompetitionLeaderboardView: CompetitionLeaderboardView {
    public FriendsCompetitionLeaderboardView() {
        
    }

    protected override void ApplyObject(object obj) {
        // The base call sets the global title first, and the next line overwrites it.
        base.ApplyObject(obj);
        transform.GetComponentInParent<Panel>().SetTitle("Friends Leaderboard");
    }

    protected override void LoadScores(Action<List<Score>> callback) {
        FacebookClient facebook = GameController.playerManager.facebook;
        facebook.GetPlayingFriends(friends => {
            string[] friendIds = friends.Select(
                fu => fu.id
            ).ToArray();
            // The backend is only asked when there are at least two friend ids. With zero or one,
            // the list holds a single local entry for the player, with the competition score and
            // no rank set.
            if (friendIds.Length > 1) {
                Backend.instance.GetFriendsScores(
                    competition.leaderBoard,
                    "facebookId",
                    friendIds,
                    callback
                );
            } else {
                Player player = GameController.playerManager.player;
                callback(new List<Score>() {
                    new Score() {
                        score = competition.score,
                        player = player
                    }
                });
            }
        });
    }

    protected override string GetRowPrefabName() {
        return Prefabs.UI_SCORE_ITEM;
    }
}

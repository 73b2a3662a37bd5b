using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

// View for the friends leaderboard panel
public class FriendsView : LeaderboardView {
    // ------------------------------------- MONO METHODS --------------------------------------------//
    protected override void Awake() {
        base.Awake();
        _inviteButton = transform.Find("Header/InviteButton").GetComponentInChildren<Button>();
        Utils.SetListener( _inviteButton.onClick, OnInviteClick );

        _infoLabel = transform.Find("Header/Text").GetComponent<Text>();
        _infoLabel.text = Utils.GetLocalized("Panel.Social.InviteFriends");

        _inviteButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Invite");
        // This is paired with the Unregister call in OnDestroy, which prevents callbacks on a
        // destroyed view.
        Events.Register( OnExpCollected, GameEvent.Type.EXP_COLLECTED );
    }

    // Called a lifecycle of the view ends, also MonoBehaviour method
    void OnDestroy() {
        Events.Unregister( OnExpCollected, GameEvent.Type.EXP_COLLECTED );
    }
    
    void OnExpCollected( GameEvent ev ) {
        OnMyScoreUpdated( GameController.farmLevelController.totalExperience );
    }

    // For the friend's leaderboard, we don't need to update the player scores frequently
    protected override int GetDataValidTime() {
        // Leaderboard data is treated as valid for 300, in the time units LeaderboardView uses.
        return 300;
    }

    // ---------------------------------- PRIVATE METHODS ---------------------------------------------//
    void OnInviteClick() {
        _facebook.InviteFriends();
    }

    // ---------------------------------------- STATIC METHODS --------------------------------------// 
    protected override void ApplyObject( object obj ) {
        _facebook = GameController.playerManager.facebook;
        GetComponentInParent<Panel>().SetTitle( Utils.GetLocalized("Panel.Social.Friends") );
        base.ApplyObject( obj );
    }

    protected override string GetRowPrefabName() {
        return Prefabs.UI_SCORE_ITEM;
    }

    protected override void LoadScores( Action<List<Score>> callback ) {
        _facebook.GetPlayingFriends( delegate(List<FacebookUser> friends) {
            // This assumes the friends list includes the player. A count of 1 or less means there
            // are no friends to compare, so only the player's own score is shown.
            if ( friends.Count > 1 ) {
                string[] friendsIds = friends.Select( user => user.id ).ToArray();
                // Sorting happens before the duplicates are removed, so the highest score for each
                // Facebook id is kept.
                Backend.instance.GetFacebookFriends( friendsIds, delegate(Player[] players) {
                    // sort by score
                    Array.Sort(players, ScoreComparer);

                    // create scores (fill rank later) -> one score per player (if logged on 2 different devices, ultimately, shows only one of the scores)
                    List<Score> scores = players.DistinctBy(p => p.facebookId).Select(CreateScore).ToList();

                    // fill rank
                    int rank = 1;
                    foreach( Score score in scores ) {
                        // Ranks are 1-based and sequential, and ties still get distinct ranks.
                        score.rank = rank++;
                    }

                    callback( scores );
                });
            } else { // only my own score
                callback(new List<Score>() { CreateScore(GameController.playerManager.player) });
            }
        });
    }
    
    int ScoreComparer( Player p1, Player p2 ) {
        // The arguments are reversed to sort by descending score.
        return p2.score.CompareTo(p1.score);
    }
    
    Score CreateScore( Player player ) {
        Score score = new Score();
        score.score = player.score;
        score.player = player;
        return score;
    }

    // Get the rank with this score
    protected override void GetRank( Action<Score> callback ) {
        callback( CreateScore(GameController.playerManager.player) );
    }

    // A score is mine when it belongs to my Facebook id
    protected override bool IsMyScore( Score score ) {
        // This uses a null-aware comparison of Facebook ids.
        return Utils.NullEquals(score.player.facebookId, GameController.playerManager.player.facebookId);
    }

    // ----------------------------------------- ATTRIBUTES ------------------------------------ //
    private FacebookClient _facebook = null;
    private Button _inviteButton;
    private Text _infoLabel;
}

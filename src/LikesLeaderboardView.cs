/*
 * Shows the most-liked players and lets the local player claim newly received likes from their own
 * row. While enabled it reloads whenever LikesController raises onLikeEvent. The own row shows the
 * claimed likeCount instead of the backend figure, and while likes wait it swaps rank, avatar and
 * name for a pulsing claim label with "+N". Clicking that row animates the reward, marks likes
 * claimed, redraws the row and triggers PLAYER_LIKE_CLAIMED; when the animation ends the new count
 * is reported as the player's own score.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LikesLeaderboardView : LeaderboardView
{
    // LIFE CYCLE -----------------------------------------------------------------------------------------------------

    protected override void OnEnable()
    {
        base.OnEnable();
        // Unsubscribed in OnDisable so a hidden view holds no handler on the controller.
        GameController.likesController.onLikeEvent += RefreshList;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameController.likesController.onLikeEvent -= RefreshList;
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        transform.GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized("Panel.Events.LikesLeaderboard.Title"));
    }

    protected override bool UpdateSelf()
    {
        return false;
    }

    // DATA LOADING ---------------------------------------------------------------------------------------------------

    protected override void LoadScores(System.Action<List<Score>> callback)
    {
        Backend.instance.GetMostLikedPlayers(delegate(List<Player> players)
        {
            List<Score> scores = new List<Score>();
            for (int i = 0; i < players.Count; i++)
            {
                // Rank is the 1-based position in the backend list.
                Score score = CreateScore(players[i], i + 1);
                scores.Add(score);
            }
            callback(scores);
        });
    }

    private Score CreateScore(Player player, int rank)
    {
        Score score = new Score();
        score.rank = rank;
        score.score = player.likes;
        score.player = player;

        if (IsMyScore(score))
        {
            // Unclaimed likes stay out of the own score; example: backend 8 and claimed 5 shows 5,
            // while the row offers "+3".
            score.score = GameController.likesController.likeCount;
        }

        return score;
    }

    protected override bool IsMyScore(Score score)
    {
        return GameController.playerManager.player.id == score.player.id;
    }

    // DRAWING --------------------------------------------------------------------------------------------------------

    protected override int GetDataValidTime()
    {
        return 60 * 10;
    }

    protected override void GetRank(System.Action<Score> callback)
    {
        Player player = GameController.playerManager.player;
        Score score = CreateScore(player, -1);
        callback(score);
    }

    protected override string GetRowPrefabName()
    {
        return Prefabs.UI_LIKE_SCORE_ITEM;
    }

    protected override void UpdateRow(ListItem item)
    {
        base.UpdateRow(item);
        // ScoreIcon is switched on for every row; ClaimLikes also takes its sprite for the
        // animation.
        item.GetCachedComponent<Image>("ScoreIcon").gameObject.SetActive(true);

        Score score = item.tagObject as Score;
        LikesController controller = GameController.likesController;
        bool myScore = IsMyScore(score);
        bool canClaim = myScore && controller.hasLikesToClaim;

        // Rank & score
        item.GetCachedComponent<Transform>("Rank").gameObject.SetActive(!canClaim);
        item.GetCachedComponent<Transform>("Avatar").gameObject.SetActive(!canClaim);
        item.GetCachedComponent<Text>("Name").gameObject.SetActive(!canClaim);
        item.GetCachedComponent<Transform>("ScoreClaim").gameObject.SetActive(canClaim);

        if (canClaim)
        {
            item.GetCachedComponent<Text>("Score").text = string.Format("+{0}", controller.likesToClaim);
            item.GetCachedComponent<Text>("ScoreClaim/Label").text = Utils.GetLocalized("UI.FarmLikes.New", controller.likesToClaim);
        }

        // Button interactions (only to claim likes)
        item.GetComponent<Selectable>().interactable = !myScore || canClaim;
        item.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(canClaim);
    }

    public override void OnItemClick(ListItem item)
    {
        Score score = item.tagObject as Score;
        bool myScore = IsMyScore(score);

        // Claim likes?
        if (myScore && GameController.likesController.hasLikesToClaim)
        {
            ClaimLikes(item);
        }
        else
        {
            // No rewards, just a default behaviour
            base.OnItemClick(item);
        }
    }

    private void ClaimLikes(ListItem item)
    {
        LikesController lc = GameController.likesController;
        Indicator indicator = item.GetComponent<Indicator>();
        Image icon = item.GetCachedComponent<Image>("ScoreIcon");
        // Read before OnLikesClaimed sets it to 0, so the animation and the event use the claimed
        // amount.
        int likesToClaim = lc.likesToClaim;

        new ProductCount(new GenericHUDItem(indicator.animationTarget, icon.sprite), likesToClaim).CollectAndAnimate();
        indicator.onAnimationEnd += OnIndicatorAnimationEnd;
        SoundManager.instance.Play("claimReward");

        lc.OnLikesClaimed();
        // Redrawn after claiming: canClaim is now false, so rank, avatar and name return and the
        // own row stops pulsing and becomes non-interactive.
        UpdateRow(item);

        Events.Trigger(GameEvent.Type.PLAYER_LIKE_CLAIMED, likesToClaim);
    }

    private void OnIndicatorAnimationEnd(Indicator indicator)
    {
        // Removed at once so the handler runs only once per claim.
        indicator.onAnimationEnd -= OnIndicatorAnimationEnd;
        // The own score is only updated if the view is still showing when the animation ends.
        if (IsShowing())
        {
            Invoke(delegate
            {
                OnMyScoreUpdated(GameController.likesController.likeCount);
            }, 0.05f);
        }
    }
}
